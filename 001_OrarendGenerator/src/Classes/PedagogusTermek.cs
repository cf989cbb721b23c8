/*
 * Links teachers to rooms through three integer identifiers and serialises lists of these links.
 * SaveToXML wraps g.PedagogusTermek in a root element that has the same name as the items.
 * LoadFromXML tells the root apart only because the root carries no attributes. Attributes are
 * read by position into this instance's properties before a fresh object is built from them, so
 * the calling instance keeps the last element's values.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml;

namespace OrarendGenerator.Classes
{
    public class PedagogusTermek
    {
        public int HivID { get; set; }
        public int PedagogusID { get; set; }
        public int TeremID { get; set; }

        public PedagogusTermek()
        {

        }

        public PedagogusTermek(PedagogusTermek eredeti)
        {
            this.HivID = eredeti.HivID;
            this.PedagogusID = eredeti.PedagogusID;
            this.TeremID = eredeti.TeremID;
        }

        public PedagogusTermek(int HivID, int PedagogusID, int TeremID)
        {
            this.HivID = HivID;
            this.PedagogusID = PedagogusID;
            this.TeremID = TeremID;
        }

        //============ FILEKEZELES==============

        public List<PedagogusTermek> LoadFromXML(byte[] file)
        {
            MemoryStream stream = new MemoryStream(file);
            List<PedagogusTermek> ret = new List<PedagogusTermek>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                // With no resolver, external DTDs or entities named in the buffer are not fetched.
                reader.XmlResolver = null;
                // The root element is also named "PedagogusTermek"; having no attributes, it is
                // passed over.
                while (reader.ReadToFollowing("PedagogusTermek"))
                {
                    // An item element needs at least one attribute. Without one it is treated like
                    // the root and produces no entry.
                    if (!reader.MoveToFirstAttribute()) continue;
                    // An empty attribute gives -1, and text that is not an integer makes int.Parse
                    // throw out of the method.
                    if (!reader.Value.Equals("")) this.HivID = int.Parse(reader.Value);
                    else this.HivID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.PedagogusID = int.Parse(reader.Value);
                    else this.PedagogusID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.TeremID = int.Parse(reader.Value);
                    else this.TeremID = -1;

                    // Building a new object keeps earlier entries intact while this instance's
                    // properties are reused for the next element.
                    ret.Add(new PedagogusTermek(this.HivID, this.PedagogusID, this.TeremID));
                }
            }

            return ret;
        }

        /// <summary>
        /// The root tags are literal text, and only the item elements pass through XElement, which
        /// escapes their attribute values.
        /// </summary>
        public string SaveToXML(Generator g)
        {
            string ret = "<PedagogusTermek>";
            if (g.PedagogusTermek != null)
            {
                foreach (PedagogusTermek pt in g.PedagogusTermek)
                {
                    XElement node = new XElement("PedagogusTermek",
                        new XAttribute("hivID", pt.HivID.ToString()),
                        new XAttribute("PedagogusID", pt.PedagogusID.ToString()),
                        new XAttribute("TeremID", pt.TeremID.ToString())
                    );
                    ret = ret + "\n" + node.ToString();
                }
            }
            ret = ret + "\n</PedagogusTermek>";

            return ret;
        }
    }
}
