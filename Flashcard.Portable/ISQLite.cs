/*
 * Lets each platform supply its own SQLite connection to shared code.
 */
using SQLite;

namespace Flashcard.Portable {
	public interface ISQLite {
		SQLiteConnection GetConnection();
	}
}
