// Stand-in for the gotye chat SDK (not the real SDK): chat targets (users and rooms). IDs are given
// by the in-process chat service (GotyeAPI); a GotyeUser made by the caller has ID 0 until cached.
namespace gotye
{
    public class GotyeChatTarget
    {
        public long ID { get; internal set; }
        public string Name { get; internal set; }
    }

    public class GotyeUser : GotyeChatTarget
    {
        public string NickName { get; set; }
        public string Info { get; set; }

        public GotyeUser(string name)
        {
            Name = name;
        }
    }

    public class GotyeRoom : GotyeChatTarget
    {
        internal GotyeRoom(long id, string name)
        {
            ID = id;
            Name = name;
        }
    }
}
