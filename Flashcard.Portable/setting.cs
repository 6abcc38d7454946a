namespace Flashcard.Portable
{

    /// <summary>
    /// One row of flashcard display and review settings, stored through sqlite-net attributes: a
    /// period string for each of five boxes, two switches, and language, font, background and text
    /// colour strings for each card face.
    /// </summary>
    public class setting
    {
        /// <summary>
        /// Copy constructor: every value, id included, comes from st through SyncProperties, so a
        /// null st throws NullReferenceException.
        /// </summary>
        public setting(setting st)
        {
            SyncProperties(st);
        }
        /// <summary>
        /// Defaults for a new row: id 0, all five box periods the same text, both switches on, and
        /// every face-styling string empty rather than null.
        /// </summary>
        public setting()
        {
            id = 0;
            box0_period= "0.00:00:00";
            box1_period= "0.00:00:00";
            box2_period= "0.00:00:00";
            box3_period= "0.00:00:00";
            box4_period= "0.00:00:00";
            leitner_system=true;
            show_front_then_back=true;

            // Face strings start as string.Empty, so reading them never yields null until
            // something assigns null.
            front_language=string.Empty;
            back_language=string.Empty;
            front_font_type=string.Empty;
            back_font_type=string.Empty;
            front_background=string.Empty;
            back_background=string.Empty;
            front_text_color=string.Empty;
            back_text_color=string.Empty;
        }
        /// <summary>
        /// With AutoIncrement on the primary key, sqlite-net lets SQLite assign id on insert and
        /// writes it back, so the default 0 is replaced.
        /// </summary>
        [SQLite.AutoIncrementAttribute]
        [SQLite.PrimaryKey]
        public int id
        {
            get;
            set;
        }
        public string box0_period
        {
            get;
            set;
        }
        public string box1_period
        {
            get;
            set;
        }
        public string box2_period
        {
            get;
            set;
        }
        public string box3_period
        {
            get;
            set;
        }
        public string box4_period
        {
            get;
            set;
        }
        public bool leitner_system
        {
            get;
            set;
        }
        public bool show_front_then_back
        {
            get;
            set;
        }
        public string front_language
        {
            get;
            set;
        }
        public string back_language
        {
            get;
            set;
        }
        public string front_font_type
        {
            get;
            set;
        }
        public string back_font_type
        {
            get;
            set;
        }
        public string front_background
        {
            get;
            set;
        }
        public string back_background
        {
            get;
            set;
        }
        public string front_text_color
        {
            get;
            set;
        }
        public string back_text_color
        {
            get;
            set;
        }

        /// <summary>
        /// Overwrites every property with the value from setting, id included, so afterwards both
        /// objects name the same database row; a null argument throws NullReferenceException.
        /// </summary>
        public void SyncProperties(setting setting)
        {
            id=setting.id;
            box0_period=setting.box0_period;
            box1_period=setting.box1_period;
            box2_period=setting.box2_period;
            box3_period=setting.box3_period;
            box4_period=setting.box4_period;
            leitner_system=setting.leitner_system;
            show_front_then_back=setting.show_front_then_back;
            front_language=setting.front_language;
            back_language=setting.back_language;
            front_font_type=setting.front_font_type;
            back_font_type=setting.back_font_type;
            front_background=setting.front_background;
            back_background=setting.back_background;
            front_text_color=setting.front_text_color;
            back_text_color=setting.back_text_color;
        }
    }  
}
