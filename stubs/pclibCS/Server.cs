// Stand-in for pclibCS's connection to the intercom server, which can't be had. The server and its
// intercoms are not rebuilt: the server address names a folder that holds their state, the lift
// table lifts.json and each intercom's camera modules as <Id>/module<k>/image.jpg.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using pclibCS.DbModel;
using serverModelLib;
using serverModelLib.Model;

namespace pclibCS
{
    public static class Server
    {
        internal static string Folder { get; private set; }
        internal static List<IntercomState> Intercoms { get; private set; } = new List<IntercomState>();

        /// <summary>
        /// Reads the lift table of the server folder; false when the folder holds none.
        /// </summary>
        public static bool Connect(string address)
        {
            string table = Path.Combine(address, "lifts.json");
            if (!File.Exists(table))
                return false;
            var json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };
            Intercoms = JsonSerializer.Deserialize<List<IntercomState>>(File.ReadAllText(table), json);
            Folder = address;
            return true;
        }

        /// <summary>
        /// The server's table of T; the lift table is the only one the stand-in holds.
        /// </summary>
        public static IEntityRepository<T> GetRepository<T>()
        {
            if (typeof(T) != typeof(LIFT))
                throw new NotSupportedException("The server holds no table of " + typeof(T).Name + ".");
            return (IEntityRepository<T>)(object)new Table<LIFT>(Intercoms.Select(i => new LIFT
            {
                Id = i.Id,
                lift_id = i.lift_id,
                lift_type = i.lift_type,
                tel_num = new TEL_NUM { tel_num = i.tel_num },
            }).ToList());
        }

        private sealed class Table<T>(IEnumerable<T> rows) : IEntityRepository<T>
        {
            public IEnumerable<T> GetAll() => rows;
        }
    }
}
