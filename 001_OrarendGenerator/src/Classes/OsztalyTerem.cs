/*
 * Holds one pairing of three integer identifiers and converts lists of these pairings to and from
 * XML. LoadFromXML scans a byte buffer for OsztalyTerem elements and reads their attributes
 * strictly by position, not by name. SaveToXML writes the generator's OsztalyTermek list in that
 * same order under an OsztalyTermek root, so the two methods must keep the same attribute order.
 * Loading uses the called instance's own properties as scratch space, which leaves them set to the
 * last element read.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml;

namespace OrarendGenerator.Classes
{
    public class OsztalyTerem
    {
        public int HivID { get; set; }
        public int OsztalyID { get; set; }
        public int TeremID { get; set; }

        public OsztalyTerem()
        {

        }

        public OsztalyTerem(OsztalyTerem eredeti)
        {
            this.HivID = eredeti.HivID;
            this.OsztalyID = eredeti.OsztalyID;
            this.TeremID = eredeti.TeremID;
        }

        public OsztalyTerem(int HivID, int OsztalyID, int TeremID)
        {
            this.HivID = HivID;
            this.OsztalyID = OsztalyID;
            this.TeremID = TeremID;
        }


        //============ FILEKEZELES==============

        public List<OsztalyTerem> LoadFromXML(byte[] file)
        {
            MemoryStream stream = new MemoryStream(file);
            List<OsztalyTerem> ret = new List<OsztalyTerem>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                // With no resolver, the reader does not fetch external DTDs or entities that the
                // buffer refers to.
                reader.XmlResolver = null;
                // ReadToFollowing matches the name exactly, so the OsztalyTermek root is passed
                // over. An OsztalyTerem element with no attributes leaves the reader on the
                // element, whose Value is empty, so it still yields an entry of three -1 values.
                while (reader.ReadToFollowing("OsztalyTerem"))
                {
                    reader.MoveToFirstAttribute();
                    // An empty attribute becomes -1, and text that is not an integer makes
                    // int.Parse throw out of this method.
                    if (!reader.Value.Equals("")) this.HivID = int.Parse(reader.Value);
                    else this.HivID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.OsztalyID = int.Parse(reader.Value);
                    else this.OsztalyID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.TeremID = int.Parse(reader.Value);
                    else this.TeremID = -1;

                    ret.Add(new OsztalyTerem(this.HivID, this.OsztalyID, this.TeremID));
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads the list from g rather than from this instance. A null list still produces an
        /// empty root pair.
        /// </summary>
        public string SaveToXML(Generator g)
        {
            string ret = "<OsztalyTermek>";
            if (g.OsztalyTermek != null)
            {
                foreach (OsztalyTerem ot in g.OsztalyTermek)
                {
                    XElement node = new XElement("OsztalyTerem",
                        new XAttribute("hivID", ot.HivID.ToString()),
                        new XAttribute("OsztalyID", ot.OsztalyID.ToString()),
                        new XAttribute("TeremID", ot.TeremID.ToString())
                    );
                    ret = ret + "\n" + node.ToString();
                }
            }
            ret = ret + "\n</OsztalyTermek>";

            return ret;
        }
    }
}
