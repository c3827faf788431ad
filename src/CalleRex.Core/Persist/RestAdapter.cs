/*
 * Implements IAdapter over HTTP. Init builds an HttpClient whose base address is the connection
 * string, and each operation maps to a relative path such as READ/NAME/{name}. Reads and deletes
 * use GET; saves, filtered reads and commands POST a JSON envelope whose single property holds a
 * RestfulResult, with the Serializzatore payload carried as UTF-8 text in Messaggio. Every
 * response passes through GetResultAsync or PostAsync, and callers then decode RestResult.Result
 * back into PersistUnit objects.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalleRex.Core.Models;
using CalleRex.Core.Services;
using CalleRex.Core.Persist;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Text;
using System.IO.Compression;
using System.IO;


namespace CalleRex.Core.Persist
{

	public class RestAdapter : IAdapter
	{
		/// <summary>
		/// Created by Init and shared by all requests; it stays null until Init runs, so any
		/// operation called earlier throws NullReferenceException.
		/// </summary>
		protected HttpClient _http = null;
		/// <summary>
		/// Sends a GET to a path relative to the base address, buffers the whole body, and
		/// deserializes it into RestResult. A non-success status throws an Exception whose message
		/// is the reason phrase.
		/// </summary>
		async Task<RestResult> GetResultAsync(string resource)
		{
			RestResult rs;
            try
            {
                using (HttpResponseMessage responseGet = await _http.GetAsync(resource))
                {
                    if (responseGet.IsSuccessStatusCode)
                    {
                        using (Stream streamToReadFrom = await responseGet.Content.ReadAsStreamAsync())
                        {
                            using (MemoryStream streamToWriteTo = new MemoryStream())
                            {
                                await streamToReadFrom.CopyToAsync(streamToWriteTo);
                                
                                // Decoding is fixed to UTF-8 whatever charset the response
                                // declares.
                                string bb = Encoding.UTF8.GetString(streamToWriteTo.ToArray());

                                rs = JsonConvert.DeserializeObject<RestResult>(bb);
                            }
                        }
                    }
					else
					{
						throw new Exception(responseGet.ReasonPhrase);
					}
				
				}
			}catch(Exception ee)
			{
				throw ee;
			}

			return rs;
		}

		/// <summary>
		/// Same buffering, decoding and error handling as GetResultAsync, but sends content with
		/// POST.
		/// </summary>
		async Task<RestResult> PostAsync(string resource, HttpContent content)
		{
			RestResult rs;
			
			try
			{
				using (HttpResponseMessage responseGet = await _http.PostAsync(resource, content))
				{
					if (responseGet.IsSuccessStatusCode)
					{
						using (Stream streamToReadFrom = await responseGet.Content.ReadAsStreamAsync())
						{
							using (MemoryStream streamToWriteTo = new MemoryStream())
							{
								await streamToReadFrom.CopyToAsync(streamToWriteTo);
								
								string bb = Encoding.UTF8.GetString(streamToWriteTo.ToArray());

								rs = JsonConvert.DeserializeObject<RestResult>(bb);
							}
						}
					}
					else
					{
						throw new Exception(responseGet.ReasonPhrase);
					}

				}
			}catch(Exception ee)
			{
				throw ee;
			}
			
			return rs;
		}
			
		string ExtractError(string bb)
		{
			int pos_start = bb.IndexOf("<TITLE>",StringComparison.OrdinalIgnoreCase);
			int pos_end = bb.IndexOf("</TITLE>", StringComparison.OrdinalIgnoreCase);
			
			return "Server response: " + bb.Substring(pos_start+7,pos_end-pos_start-7);
		}


		/// <summary>
		/// Allows up to 60 concurrent connections, sets a ten-minute timeout and uses the
		/// connection string as base address; a non-absolute string makes the Uri constructor
		/// throw. Relative paths resolve against the base: a base path ending in /api/ turns SAVE
		/// into /api/SAVE, while one ending in /api turns it into /SAVE.
		/// </summary>
		public void Init(string connection_string)
		{
            HttpClientHandler httpClientHandler = new HttpClientHandler()
            {
                MaxConnectionsPerServer = 60,
                Credentials = new System.Net.NetworkCredential("<username>","<password>")
            };
            _http = new HttpClient(httpClientHandler);
            Uri uu = new Uri(connection_string);
			_http.Timeout = new TimeSpan(0, 10, 0);
			_http.BaseAddress = uu;

		}

        /// <summary>
        /// Releases the shared client, after which this adapter can no longer send requests.
        /// </summary>
        public void Dispose()
        {
            _http.Dispose();
        }

		/// <summary>
		/// Builds the {"command_string": ...} body with JsonConvert so quotes and backslashes are
		/// escaped, posts it to EXECUTES and returns the undecoded RestResult as object.
		/// </summary>
		public async Task<object> ExecuteScalarAsync(string command_string)
		{
			
			string jsonDelComando = "{\"command_string\":" + JsonConvert.SerializeObject(command_string) + "}" ;
			var content = new StringContent(jsonDelComando, Encoding.UTF8, "application/json");
			return await PostAsync ("EXECUTES", content);
		}

		/// <summary>
		/// Posts the command as plain text, not JSON, to EXECUTE and discards the result.
		/// </summary>
		public async void ExecuteAsync(string command_string)
		{
			var content = new StringContent(command_string);
			await PostAsync("EXECUTE", content);
		}

		/// <summary>
		/// Serializes the field/value table with Serializzatore, puts it as UTF-8 text in Messaggio
		/// under "fields", and posts it to READ/FIELDS/NAME/{pu.Name}; only the unit's Name is
		/// used. Result must decode to a PersistUnit array.
		/// </summary>
		public async Task<List<PersistUnit>> ReadListAsync(PersistUnit pu, Hashtable fieldsvalue)
		{
			RestfulResult rrr = new RestfulResult();
			rrr.Messaggio = Encoding.UTF8.GetString(Serializzatore<Hashtable>.Serializza(fieldsvalue));
			string jsonDiCercaPer = "{\"fields\":" + JsonConvert.SerializeObject(rrr) + "}";
			var content = new StringContent(jsonDiCercaPer, Encoding.UTF8, "application/json");
			RestResult rs = await PostAsync(string.Format("READ/FIELDS/NAME/{0}", pu.Name), content);
			
			return new List<PersistUnit>(Serializzatore<PersistUnit[]>.Deserializza(rs.Result,true));
		}
		
		/// <summary>
		/// Posts pu, serialized under "oggetto", to SPECIAL/{command_string} with command_string
		/// placed in the path as given. Returns the RestResult without decoding Result.
		/// </summary>
		public async Task<object> ExecuteSpecialAsync(string command_string, PersistUnit pu)
		{
			RestfulResult rrr = new RestfulResult();
			rrr.Messaggio = Encoding.UTF8.GetString(Serializzatore<PersistUnit>.Serializza(pu));
			string jsonDaTrasportare = "{\"oggetto\":" + JsonConvert.SerializeObject(rrr) + "}";
			var content = new StringContent(jsonDaTrasportare, Encoding.UTF8, "application/json");
			RestResult rs = await PostAsync(string.Format("SPECIAL/{0}", command_string), content);
			
			return rs;
		}

		
		/// <summary>
		/// Fetches a single unit addressed by its Name and Uid with GET and decodes Result into a
		/// PersistUnit.
		/// </summary>
		public async Task<PersistUnit> ReadAsync(PersistUnit pu)
		{
			RestResult rs = await GetResultAsync(string.Format("READ/NAME/{0}/GUID/{1}", pu.Name, pu.Uid));
			
			return Serializzatore<PersistUnit>.Deserializza(rs.Result,true);
		}

		/// <summary>
		/// Same request as ReadAsync(PersistUnit), for callers that only hold the name and id.
		/// </summary>
		public async Task<PersistUnit> ReadAsync(Guid uid, string name)
		{
			RestResult rs = await GetResultAsync(string.Format("READ/NAME/{0}/GUID/{1}", name,uid));
			return Serializzatore<PersistUnit>.Deserializza(rs.Result,true);
		}

		/// <summary>
		/// Lists every unit stored under pu.Name; Result must decode to a PersistUnit array, which
		/// is copied into a new List.
		/// </summary>
		public async Task<List<PersistUnit>> ReadListAsync(PersistUnit pu)
		{
			RestResult rs = await GetResultAsync(string.Format("READ/NAME/{0}",pu.Name));
			return new List<PersistUnit>(Serializzatore<PersistUnit[]>.Deserializza(rs.Result,true));
		}

		/// <summary>
		/// Sends the where clause text as Messaggio under "filtro" to READ/WHERE/NAME/{name}, so
		/// the server applies the filter.
		/// </summary>
		public async Task<List<PersistUnit>> ReadListAsync(PersistUnit pu, string whereclausole)
		{
			RestfulResult filtro = new RestfulResult();
			filtro.Messaggio = whereclausole;
			string jsonDiCercaPer = "{\"filtro\":" + JsonConvert.SerializeObject(filtro) + "}";
			var content = new StringContent(jsonDiCercaPer, Encoding.UTF8, "application/json");
			RestResult rs = await PostAsync(string.Format("READ/WHERE/NAME/{0}", pu.Name), content);
			
			return new List<PersistUnit>(Serializzatore<PersistUnit[]>.Deserializza(rs.Result, true));
		}

		/// <summary>
		/// Issues the delete as a GET and returns the server's message from DeleteResult rather
		/// than decoding Result.
		/// </summary>
		public async Task<string> DeleteAsync(PersistUnit pu)
		{
			RestResult rs = await GetResultAsync(string.Format("DELETE/NAME/{0}/GUID/{1}", pu.Name, pu.Uid));
			return rs.DeleteResult.Messaggio;
		}

		/// <summary>
		/// Posts pu, serialized under "pu", to SAVE and returns the unit decoded from the response
		/// rather than pu itself, so callers should keep the returned instance.
		/// </summary>
		public async Task<PersistUnit> SaveAsync(PersistUnit pu)
		{
			RestfulResult rrr = new RestfulResult();
			rrr.Messaggio =	Encoding.UTF8.GetString(Serializzatore<PersistUnit>.Serializza(pu));
			string jsonDaTrasportare = "{\"pu\":" + JsonConvert.SerializeObject(rrr) + "}";
			var content = new StringContent(jsonDaTrasportare, Encoding.UTF8, "application/json");
			RestResult rs = await PostAsync("SAVE", content);
			return Serializzatore<PersistUnit>.Deserializza(rs.Result,true);
		}
	}
}
