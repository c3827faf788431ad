// Stand-in for the records web service that CalleRex.Core's RestAdapter calls, doing the real work
// on SQLite: each store is one table with Uid, Data, LastSaved and one typed column a field. It
// serves the routes that RestAdapter calls (see shared/design.md); a failure answers status 500
// with the reason in the reason phrase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using CalleRex.Core;
using CalleRex.Core.Persist;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RestServer
{
    public static class Server
    {
        const string Formato = "yyyy-MM-dd HH:mm:ss";

        public static WebApplication Crea(string[] args)
        {
            WebApplication app = WebApplication.CreateBuilder(args).Build();
            string db = new SqliteConnectionStringBuilder { DataSource = app.Configuration["Database"] ?? "callerex.db" }.ToString();

            app.Use(async (context, next) =>
            {
                try { await next(context); }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    context.Features.Get<IHttpResponseFeature>().ReasonPhrase =
                        new string(ex.Message.Select(c => c < ' ' || c > '~' ? ' ' : c).ToArray());
                }
            });

            app.MapPost("/SPECIAL/{command}", async (string command, HttpRequest request) =>
            {
                if (command != "INIT") throw new InvalidOperationException("Unknown command " + command);
                PersistUnit pu = await LeggiUnit(request, "oggetto");
                IEnumerable<string> colonne = new[] { "\"Uid\" TEXT PRIMARY KEY", "\"Data\" TEXT", "\"LastSaved\" TEXT" }
                    .Concat((pu.Info ?? new List<PersistFieldInfo>()).Select(f => Nome(f.Name) + " " + TipoSql(f.Tipo)));
                Esegui(db, $"CREATE TABLE IF NOT EXISTS {Nome(pu.Name)} ({string.Join(", ", colonne)})", new object[0]);
                return Risposta(new RestResult());
            });

            app.MapPost("/SAVE", async (HttpRequest request) =>
            {
                PersistUnit pu = await LeggiUnit(request, "pu");
                DateTime adesso = DateTime.Now;
                pu.LastSaved = adesso.AddTicks(-(adesso.Ticks % TimeSpan.TicksPerSecond));
                Hashtable fields = pu.Fields ?? new Hashtable();
                List<string> nomi = new List<string> { "Uid", "Data", "LastSaved" };
                nomi.AddRange(fields.Keys);
                List<object> valori = new List<object> { pu.Uid.ToString(), pu.Data, pu.LastSaved };
                valori.AddRange(fields.Values);
                string segnaposto = string.Join(", ", valori.Select((v, i) => "$p" + i));
                Esegui(db, $"INSERT OR REPLACE INTO {Nome(pu.Name)} ({string.Join(", ", nomi.Select(Nome))}) VALUES ({segnaposto})", valori.ToArray());
                return Risposta(new RestResult { Result = Comprimi(pu) });
            });

            app.MapGet("/READ/NAME/{name}/GUID/{guid}", (string name, Guid guid) =>
                Risposta(new RestResult { Result = Comprimi(Leggi(db, name, "\"Uid\" = $p0", guid.ToString()).FirstOrDefault()) }));

            app.MapGet("/READ/NAME/{name}", (string name) =>
                Risposta(new RestResult { Result = Comprimi(Leggi(db, name, null)) }));

            app.MapPost("/READ/WHERE/NAME/{name}", async (string name, HttpRequest request) =>
            {
                string where = (string)(await LeggiCorpo(request))["filtro"]["Messaggio"];
                return Risposta(new RestResult { Result = Comprimi(Leggi(db, name, where)) });
            });

            app.MapGet("/DELETE/NAME/{name}/GUID/{guid}", (string name, Guid guid) =>
            {
                int n = Esegui(db, $"DELETE FROM {Nome(name)} WHERE \"Uid\" = $p0", new object[] { guid.ToString() });
                return Risposta(new RestResult { DeleteResult = new RestfulResult { Messaggio = n + " record eliminati" } });
            });

            return app;
        }

        static string Nome(string nome) => "\"" + nome.Replace("\"", "\"\"") + "\"";

        static string TipoSql(Type tipo)
        {
            if (tipo == typeof(int) || tipo == typeof(long) || tipo == typeof(bool)) return "INTEGER";
            if (tipo == typeof(decimal) || tipo == typeof(double) || tipo == typeof(float)) return "NUMERIC";
            return "TEXT";
        }

        static async Task<JObject> LeggiCorpo(HttpRequest request)
        {
            using (StreamReader reader = new StreamReader(request.Body))
                return JObject.Parse(await reader.ReadToEndAsync());
        }

        static async Task<PersistUnit> LeggiUnit(HttpRequest request, string chiave)
        {
            string json = (string)(await LeggiCorpo(request))[chiave]["Messaggio"];
            return Serializzatore<PersistUnit>.Deserializza(json, false);
        }

        static SqliteCommand Comando(SqliteConnection connection, string sql, object[] valori)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < valori.Length; i++)
            {
                object v = valori[i] is DateTime d ? d.ToString(Formato, CultureInfo.InvariantCulture) : valori[i];
                command.Parameters.AddWithValue("$p" + i, v ?? DBNull.Value);
            }
            return command;
        }

        static int Esegui(string db, string sql, object[] valori)
        {
            using (SqliteConnection connection = new SqliteConnection(db))
            {
                connection.Open();
                return Comando(connection, sql, valori).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The units of a store; the where-clause, when given, is used as it comes.
        /// </summary>
        static List<PersistUnit> Leggi(string db, string name, string where, params object[] valori)
        {
            string sql = $"SELECT \"Uid\", \"Data\", \"LastSaved\" FROM {Nome(name)}";
            if (!string.IsNullOrWhiteSpace(where)) sql += " WHERE " + where;
            List<PersistUnit> units = new List<PersistUnit>();
            using (SqliteConnection connection = new SqliteConnection(db))
            {
                connection.Open();
                using (SqliteDataReader reader = Comando(connection, sql, valori).ExecuteReader())
                    while (reader.Read())
                        units.Add(new PersistUnit
                        {
                            Name = name,
                            Uid = Guid.Parse(reader.GetString(0)),
                            Status = PersistUnitStatus.Unmodified,
                            Data = reader.GetString(1),
                            LastSaved = DateTime.ParseExact(reader.GetString(2), Formato, CultureInfo.InvariantCulture)
                        });
            }
            return units;
        }

        /// <summary>
        /// Base64 of the GZip of the UTF-8 JSON, the form that RestAdapter reads.
        /// </summary>
        static string Comprimi(object risultato)
        {
            byte[] json = Serializzatore<object>.Serializza(risultato);
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
                    zip.Write(json, 0, json.Length);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        static IResult Risposta(RestResult rs) => Results.Content(JsonConvert.SerializeObject(rs), "application/json");
    }
}
