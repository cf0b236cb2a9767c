/*
 * Holds numbered, user-facing messages for failed connections to four backends. They are public
 * static fields rather than constants, so any code can read or replace them.
 */
namespace BrisaTra
{
    public class BraneZaErrors
    {
        public static string BraneZaServerConnectionError = "Error 001: Can't establish connection to BraneZa Server.";
        public static string BraneZaDatabaseConnectionError = "Error 002: Can't establish connection to BraneZa Database.";
        public static string EveDatabaseConnectionError = "Error 003: Can't establish connection to Eve Database.";
        public static string ServiceDatabaseConnectionError = "Error 004: Can't establish connection to Service Database.";

    }
}
