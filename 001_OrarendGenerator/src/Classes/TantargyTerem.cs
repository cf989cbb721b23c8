/*
 * Links subjects to rooms through three integer identifiers and converts lists of these links to
 * and from XML. LoadFromXML reads each TantargyTerem element's attributes by position into this
 * instance's properties, then adds a new object copied from them, so this instance ends up holding
 * the last element's values. SaveToXML writes g.TantargyTermek in the same attribute order under a
 * TantargyTermek root.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml;

namespace OrarendGenerator.Classes
{
    public class TantargyTerem
    {
        public int HivID { get; set; }
        public int TantargyID { get; set; }
        public int TeremID { get; set; }

        public TantargyTerem()
        {

        }

        public TantargyTerem(TantargyTerem eredeti)
        {
            this.HivID = eredeti.HivID;
            this.TantargyID = eredeti.TantargyID;
            this.TeremID = eredeti.TeremID;
        }

        public TantargyTerem(int HivID, int TantargyID, int TeremID)
        {
            this.HivID = HivID;
            this.TantargyID = TantargyID;
            this.TeremID = TeremID;
        }

        //============ FILEKEZELES==============

        public List<TantargyTerem> LoadFromXML(byte[] file)
        {
            MemoryStream stream = new MemoryStream(file);
            List<TantargyTerem> ret = new List<TantargyTerem>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                // With no resolver, external DTDs or entities in the buffer are not fetched.
                reader.XmlResolver = null;
                // The root TantargyTermek does not match this exact name, so only items are read.
                // An item with no attributes still yields an entry of three -1 values, because the
                // reader stays on the element, whose Value is empty.
                while (reader.ReadToFollowing("TantargyTerem"))
                {
                    reader.MoveToFirstAttribute();
                    // An empty value becomes -1, and text that is not an integer makes int.Parse
                    // throw out of the method.
                    if (!reader.Value.Equals("")) this.HivID = int.Parse(reader.Value);
                    else this.HivID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.TantargyID = int.Parse(reader.Value);
                    else this.TantargyID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.TeremID = int.Parse(reader.Value);
                    else this.TeremID = -1;

                    ret.Add(new TantargyTerem(this.HivID, this.TantargyID, this.TeremID));
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads from g, not this instance. A null list writes only the empty root pair.
        /// </summary>
        public string SaveToXML(Generator g)
        {
            string ret = "<TantargyTermek>";
            if (g.TantargyTermek != null)
            {
                foreach (TantargyTerem tt in g.TantargyTermek)
                {
                    XElement node = new XElement("TantargyTerem",
                        new XAttribute("hivID", tt.HivID.ToString()),
                        new XAttribute("TantargyID", tt.TantargyID.ToString()),
                        new XAttribute("TeremID", tt.TeremID.ToString())
                    );
                    ret = ret + "\n" + node.ToString();
                }
            }
            ret = ret + "\n</TantargyTermek>";

            return ret;
        }
    }
}
