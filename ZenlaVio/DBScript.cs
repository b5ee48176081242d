using System.IO;
using System.Data.SQLite;

namespace ZenlaVio
{
    /// <summary>
    /// Makes the chip database from the SQL script shipped beside the program (QUAROTRA.sql) when the .db is missing.
    /// </summary>
    public static class DBScript
    {
        public static string MakeDb(string dbFileName, string scriptFileName)
        {
            if (File.Exists(dbFileName))
                return dbFileName;

            string tmp = dbFileName + ".tmp";
            File.Delete(tmp);
            using (var connection = new SQLiteConnection("Data Source=" + tmp))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(scriptFileName);
                    command.ExecuteNonQuery();
                }
            }
            File.Move(tmp, dbFileName);
            return dbFileName;
        }
    }
}
