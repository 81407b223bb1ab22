/*
 * Abstracts how a SQLiteConnection is obtained behind one method.
 */
using SQLite;

namespace TelreTo
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
