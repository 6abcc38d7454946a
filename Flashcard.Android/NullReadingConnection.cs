using SQLite;

namespace Flashcard.Android
{
	/// <summary>
	/// The connection the data classes get from ISQLite. sqlite-net leaves a property at the value
	/// its class's constructor gave it when the column is NULL, where SQLite.Net, which the app was
	/// written for, set it to null; the pages test for that null (a card never studied has no
	/// last_review, a card without a picture has no front_image). So each loaded object gets the
	/// NULLs of its row back.
	/// </summary>
	public class NullReadingConnection : SQLiteConnection
	{
		public NullReadingConnection(string databasePath) : base(databasePath)
		{
		}

		protected override SQLiteCommand NewCommand()
		{
			return new NullReadingCommand(this);
		}

		class NullReadingCommand : SQLiteCommand
		{
			readonly SQLiteConnection connection;

			public NullReadingCommand(SQLiteConnection connection) : base(connection)
			{
				this.connection = connection;
			}

			protected override void OnInstanceCreated(object obj)
			{
				var map = connection.GetMapping(obj.GetType());
				var stmt = SQLite3.Prepare2(connection.Handle, "SELECT * FROM \"" + map.TableName + "\" WHERE \"" + map.PK.Name + "\" = ?");
				SQLite3.BindInt(stmt, 1, (int)map.PK.GetValue(obj));
				if (SQLite3.Step(stmt) == SQLite3.Result.Row)
				{
					for (int i = 0; i < SQLite3.ColumnCount(stmt); i++)
					{
						if (SQLite3.ColumnType(stmt, i) == SQLite3.ColType.Null)
							map.FindColumn(SQLite3.ColumnName16(stmt, i)).SetValue(obj, null);
					}
				}
				SQLite3.Finalize(stmt);
			}
		}
	}
}
