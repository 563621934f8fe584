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

    // One entry of install.ini's [W4] Inst list ("code~C~name"), code and name as a copy's: single user, multi user and the like.
    public class InstType : CopyType
    {
        public InstType(string code, string name) : base(code, name) { }
    }
}
