-- Schema and seed rows of the bundled database flashcard.db (Consts.DB_NAME).
-- flashcard.db is made from this file; after editing it, rebuild the .db with either of:
--   rm -f flashcard.db && sqlite3 flashcard.db < flashcard.sql
--   rm -f flashcard.db && python3 -c "import sqlite3; c = sqlite3.connect('flashcard.db'); c.executescript(open('flashcard.sql').read()); c.commit(); c.close()"
--
-- One table per entity class in Flashcard.Portable, named after the class (none has a
-- [Table] attribute), with the columns in declaration order and typed as sqlite-net maps them:
-- int and bool -> integer, string -> varchar, byte[] -> blob, [PrimaryKey] -> primary key not
-- null, [PrimaryKey] with [AutoIncrement] -> integer primary key autoincrement not null.
-- Dates and times are varchar in the form "yyyy-MM-dd HH:mm:ss"; box periods are TimeSpan text.

CREATE TABLE "folder" (
	"folder_id" integer primary key autoincrement not null,
	"folder_name" varchar,
	"folder_parent" integer,
	"total_cardsets" integer
);

CREATE TABLE "sf_cardset" (
	"cardset_id" integer primary key autoincrement not null,
	"cardset_name" varchar,
	"cardset_description" varchar,
	"folder_id" integer,
	"total_cards" integer,
	"total_forgot_cards" integer,
	"last_review" varchar
);

CREATE TABLE "sf_card" (
	"card_id" integer primary key autoincrement not null,
	"box_number" integer,
	"front" varchar,
	"back" varchar,
	"front_hint" varchar,
	"back_hint" varchar,
	"expired_date" varchar,
	"cardset_id" integer,
	"last_review" varchar,
	"front_image" blob,
	"front_hint_image" blob,
	"back_image" blob,
	"back_hint_image" blob
);

CREATE TABLE "sf_users" (
	"uid" integer primary key not null,
	"user_id" varchar,
	"email" varchar,
	"provider" varchar,
	"first_open_date" varchar,
	"register_date" varchar,
	"last_login_date" varchar,
	"last_sync" varchar,
	"check_rate" varchar,
	"user_quizlet" varchar,
	"mail_quizlet" varchar,
	"plan_id" integer,
	"cards_studied" integer,
	"login_click" integer,
	"upgraded" integer,
	"is_dirty" integer,
	"sound_upgraded" integer,
	"backup_upgraded" integer,
	"app_run_count" integer,
	"card_reviewed_count" integer,
	"check_first_sound" integer,
	"check_first_backup" integer,
	"sound_clicked_count" integer,
	"azure_id" varchar,
	"ads_removed" integer
);

CREATE TABLE "setting" (
	"id" integer primary key autoincrement not null,
	"box0_period" varchar,
	"box1_period" varchar,
	"box2_period" varchar,
	"box3_period" varchar,
	"box4_period" varchar,
	"leitner_system" integer,
	"show_front_then_back" integer,
	"front_language" varchar,
	"back_language" varchar,
	"front_font_type" varchar,
	"back_font_type" varchar,
	"front_background" varchar,
	"back_background" varchar,
	"front_text_color" varchar,
	"back_text_color" varchar
);

CREATE TABLE "study_session" (
	"session_id" integer primary key autoincrement not null,
	"start_time" varchar,
	"end_time" varchar,
	"study_type" integer,
	"cardset_id" integer,
	"user_id" varchar,
	"azure_id" varchar,
	"is_dirty" integer
);

CREATE TABLE "study_progress" (
	"study_id" integer primary key autoincrement not null,
	"study_date" varchar,
	"right_answer" integer,
	"box_number" integer,
	"box_time" varchar,
	"user_id" varchar,
	"card_id" integer,
	"azure_id" varchar,
	"is_dirty" integer
);

-- The default folder. HomeMasterPage opens CardsetNewPage(1) while fewer than two folders
-- exist, and FoldersViewModel lists the cardsets of folder 1.
INSERT INTO "folder" ("folder_id", "folder_name", "folder_parent", "total_cardsets")
VALUES (1, 'My folder', 0, 0);

-- The single user row: the values of the sf_users() constructor (uid 1, empty strings, zeros,
-- false), except check_rate 'never': not asked to rate yet, so the rating banner can ask.
INSERT INTO "sf_users" ("uid", "user_id", "email", "provider", "first_open_date",
	"register_date", "last_login_date", "last_sync", "check_rate", "user_quizlet",
	"mail_quizlet", "plan_id", "cards_studied", "login_click", "upgraded", "is_dirty",
	"sound_upgraded", "backup_upgraded", "app_run_count", "card_reviewed_count",
	"check_first_sound", "check_first_backup", "sound_clicked_count", "azure_id", "ads_removed")
VALUES (1, '', '', '', '', '', '', '', 'never', '', '', 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', 0);

-- The study settings row, id 1.
-- Box periods are read with TimeSpan.Parse and written back by ProgressSettingPage with
-- TimeSpan.ToString(), whose form is used here: box 0 (forgotten cards) is due again at once,
-- then 1, 3, 7 and 14 days.
-- Languages come from StudySettingPage's list ("English", "None"); CardPage offers speech only
-- for "English". Fonts come from the font list ("Helvetica" is its first entry). Colour names
-- come from the pickers' list and are keys of the nameToColor maps in CardPage, StudyCell and
-- StudyModePageIOS, which throw on any other name.
INSERT INTO "setting" ("id", "box0_period", "box1_period", "box2_period", "box3_period",
	"box4_period", "leitner_system", "show_front_then_back", "front_language", "back_language",
	"front_font_type", "back_font_type", "front_background", "back_background",
	"front_text_color", "back_text_color")
VALUES (1, '00:00:00', '1.00:00:00', '3.00:00:00', '7.00:00:00', '14.00:00:00', 1, 1,
	'English', 'English', 'Helvetica', 'Helvetica', 'White', 'White', 'Black', 'Black');
