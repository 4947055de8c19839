/*
 * Writes one row per completion request into the ApiRequestLog table created by the CreateLog
 * migration, over a single MySQL connection held in a private property. LogQuery calls OpenConn
 * first, which opens the connection lazily and reopens it whenever it is not open, so callers need
 * no separate open step; Close shuts that same connection.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace AldaVel.Data
{
    public class DatabaseService
    {
        public DatabaseService(string server, string database, string user, string password)
        {
            Database = database;
            Server = server;
            User = user;
            Password = password;
        }

        public string Server { get; set; }
        public string Database { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        private MySqlConnection Connection { get; set; }

        /// <summary>
        /// Opens on first use, and again whenever the connection is not open (a failed open or a
        /// dropped connection); it never returns false.
        /// </summary>
        public bool OpenConn()
        {
            if (Connection?.State != ConnectionState.Open)
            {
                // An empty database name aborts before any connection string is built.
                if (string.IsNullOrEmpty(Database))
                    throw new Exception("Database connection failed");

                string conString = $"Server={Server}; database={Database}; UID={User}; password={Password}";
                // On each reopen the previous MySqlConnection object is replaced rather than
                // reused.
                Connection = new(conString);
                Connection.Open();
            }
            return true;
        }


        public bool LogQuery(string request, int responseTokenCount, float creativity, string response, long timeElapsed)
        {
            if (OpenConn())
            {
                using MySqlCommand cmd = Connection.CreateCommand();
                cmd.CommandText = "INSERT INTO ApiRequestLog(request, responseTokenCount, creativity, response, timeElapsed) VALUES (@request, @responseTokenCount, @creativity, @response, @timeElapsed)";
                // Values travel as parameters, so quotes in the prompt or response need no
                // escaping.
                cmd.Parameters.AddWithValue("@request", request);
                cmd.Parameters.AddWithValue("@responseTokenCount", responseTokenCount);
                cmd.Parameters.AddWithValue("@creativity", creativity);
                cmd.Parameters.AddWithValue("@response", response);
                cmd.Parameters.AddWithValue("@timeElapsed", timeElapsed);

                cmd.ExecuteNonQuery();
                return true;
            }
            else return false;
        }

        public void Close()
        {
            // Connection is only assigned inside OpenConn, so this needs an earlier OpenConn or
            // LogQuery call.
            this.Connection.Close();
        }
    }
}
