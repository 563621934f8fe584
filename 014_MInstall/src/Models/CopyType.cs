namespace MInstall.Models
{
    // One entry of install.ini's [W4] Copy list ("code~C~name"): the copy the user installs.
    public class CopyType
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public CopyType(string code, string name)
        {
            Code = code;
            Name = name;
        }
    }

    // One entry of install.ini's [W4] Inst list ("code~C~name"): single user, multi user and the like.
    public class InstType
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public InstType(string code, string name)
        {
            Code = code;
            Name = name;
        }
    }
}
