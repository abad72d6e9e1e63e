// Stand-in for the server model library that comes with pclibCS: the repository of a server table,
// and the intercom's state as the stand-in server folder's lift table holds it.
using System.Collections.Generic;
using pclibCS.Generated.GeneratedTables;

namespace serverModelLib
{
    public interface IEntityRepository<T>
    {
        IEnumerable<T> GetAll();
    }
}

namespace serverModelLib.Model
{
    /// <summary>
    /// A row of lifts.json: the lift and the state of its intercom.
    /// </summary>
    public class IntercomState
    {
        public int Id { get; set; }
        public string tel_num { get; set; }
        public string lift_id { get; set; }
        public GenLIFT_TYPE lift_type { get; set; }
        public bool connected { get; set; }
        public bool busy { get; set; }
        /// <summary>A rescue process is active, which the camera needs.</summary>
        public bool rescue { get; set; }
        /// <summary>The camera module selected through /proc/camera, zero-based.</summary>
        internal int CameraModule;
    }
}
