// Stand-in for pclibCS's database model: the rows of the server's tables that the clients read.
using pclibCS.Generated.GeneratedTables;

namespace pclibCS.DbModel
{
    public class LIFT
    {
        public int Id { get; set; }
        public string lift_id { get; set; }
        public GenLIFT_TYPE lift_type { get; set; }
        public TEL_NUM tel_num { get; set; }
    }

    public class TEL_NUM
    {
        public string tel_num { get; set; }
    }
}
