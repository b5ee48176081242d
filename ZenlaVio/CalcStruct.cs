namespace ZenlaVio
{
    /// <summary>
    /// A node of the calc tree (Struct table row).
    /// </summary>
    public class CalcStruct
    {
        public int id;
        public int parent;
        public int kn;
        public string name;
        public int type;
        public bool available;

        public CalcStruct(int parent, int kn, string name, int type)
        {
            this.parent = parent;
            this.kn = kn;
            this.name = name;
            this.type = type;
        }
    }
}
