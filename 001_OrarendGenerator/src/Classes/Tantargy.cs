/*
 * Holds a subject record made of an identifier, an active flag, a type and a name, and converts
 * lists of them to and from XML. LoadFromXML reads the four attributes of each Tantargy element by
 * position into this instance, then adds a new object built from them. SaveToXML writes
 * g.Tantargyak in the same order inside a Tantargyak root. Because ReadToFollowing matches names
 * exactly, that root is never taken for an item.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml;

namespace OrarendGenerator.Classes
{
    public class Tantargy
    {
        public int HivID { get; set; }
        public bool Aktiv { get; set; }
        public string Tipus { get; set; }
        public string Nev { get; set; }

        public Tantargy()
        {
            
        }

        public Tantargy(Tantargy eredeti)
        {
            HivID = eredeti.HivID;
            Aktiv = eredeti.Aktiv;
            Tipus = eredeti.Tipus;
            Nev = eredeti.Nev;
        }

        public Tantargy(int HivID, bool aktiv, string tipus, string TantargyNev)
        {
            this.HivID = HivID;
            this.Aktiv = aktiv;
            this.Tipus = tipus;
            this.Nev = TantargyNev;
        }

        // ============ FILEKEZELÉS =============
        public List<Tantargy> LoadFromXML(byte[] file)
        {
            MemoryStream stream = new MemoryStream(file);
            List<Tantargy> ret = new List<Tantargy>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                // With no resolver, external DTDs or entities in the buffer are not fetched.
                reader.XmlResolver = null;
                while (reader.ReadToFollowing("Tantargy"))
                {
                    reader.MoveToFirstAttribute();
                    // An empty identifier gives -1 and an empty flag gives false. Empty type and
                    // name attributes become empty strings rather than null.
                    if (!reader.Value.Equals("")) HivID = int.Parse(reader.Value);
                    else HivID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.Aktiv = bool.Parse(reader.Value);
                    else this.Aktiv = false;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.Tipus = reader.Value;
                    else this.Tipus = "";
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.Nev = reader.Value;
                    else this.Nev = "";

                    // A fresh object is added, so later elements cannot change entries already in
                    // the list through this reused instance.
                    ret.Add(new Tantargy(HivID, this.Aktiv, this.Tipus, this.Nev));
                }
            }

            return ret;
        }

        public string SaveToXML(Generator g)
        {
            string ret = "<Tantargyak>";
            if (g.Tantargyak != null)
            {
                foreach (Tantargy pedag in g.Tantargyak)
                {
                    // The attribute order must match the reading order in LoadFromXML. XElement
                    // escapes characters such as & or < in the type and name.
                    XElement node = new XElement("Tantargy",
                        new XAttribute("hivID", pedag.HivID.ToString()),
                        new XAttribute("aktiv", pedag.Aktiv.ToString()),
                        new XAttribute("tipus", pedag.Tipus),
                        new XAttribute("TantargyNev", pedag.Nev)
                    );
                    ret = ret + "\n" + node.ToString();
                }
            }
            ret = ret + "\n</Tantargyak>";

            return ret;
        }
    }
}
