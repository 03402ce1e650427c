// Replacement for Mono.Data.Sqlite over the Microsoft.Data.Sqlite package: takes Mono's "URI=file:PATH" connection string.
namespace Mono.Data.Sqlite
{
	public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
	{
		public SqliteConnection(string connectionString) : base(Translate(connectionString)) { }

		static string Translate(string s)
		{
			const string prefix = "URI=file:";
			return s.StartsWith(prefix) ? "Data Source=" + s.Substring(prefix.Length) + ";Pooling=False" : s;
		}
	}
}
