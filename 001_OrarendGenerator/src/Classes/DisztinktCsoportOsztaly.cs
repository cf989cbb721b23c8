/*
 * Holds records of three integers (HivID, DisztinktCsopID, OsztalyID) and converts lists of them
 * to and from XML text. LoadFromXML picks out DisztinktCsoportOsztaly elements and reads the three
 * attributes by position. It uses the instance's own properties as scratch fields, then copies
 * each record into the result list. SaveToXML emits the Generator's list inside a
 * DisztinktCsoportOsztalyok root, in the attribute order the loader expects.
 */
using OrarendGenerator.Exceptions;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Linq;

namespace OrarendGenerator.Classes
{
    public class DisztinktCsoportOsztaly
    {
        public int HivID { get; set; }
        public int DisztinktCsopID { get; set; }
        public int OsztalyID { get; set; }

        public DisztinktCsoportOsztaly()
        {
        }
        public DisztinktCsoportOsztaly(DisztinktCsoportOsztaly eredeti)
        {
            this.DisztinktCsopID = eredeti.DisztinktCsopID;
            this.OsztalyID = eredeti.OsztalyID;
            this.HivID= eredeti.HivID;
        }
        public DisztinktCsoportOsztaly(int HivID, int DisztinktCsopID, int OsztalyID)
        {
            this.HivID = HivID;
            this.DisztinktCsopID = DisztinktCsopID;
            this.OsztalyID = OsztalyID;

        }


        public List<DisztinktCsoportOsztaly> LoadFromXML(Byte[] file)
        {
            Stream stream = new MemoryStream(file);
            List<DisztinktCsoportOsztaly> path = new List<DisztinktCsoportOsztaly>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                reader.XmlResolver = null;
                // Exact-name matching passes over the DisztinktCsoportOsztalyok root but visits
                // every matching child element, however deeply it is nested.
                while (reader.ReadToFollowing("DisztinktCsoportOsztaly"))
                {
                    // Order is hivID, DisztinktCsopID, OsztalyID. Empty text maps to -1,
                    // non-numeric text makes Int32.Parse throw, and a missing trailing attribute
                    // repeats the previous value.
                    reader.MoveToFirstAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.HivID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.HivID = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.DisztinktCsopID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.DisztinktCsopID = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.OsztalyID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.OsztalyID = -1;
                    }
                    // The snapshot keeps this entry stable while the next element overwrites the
                    // fields.
                    path.Add(new DisztinktCsoportOsztaly(HivID, DisztinktCsopID, OsztalyID));


                }
            }
            return path;
        }
        public String SaveToXML(Generator g)
        {
            // A null list yields the bare wrapper, which LoadFromXML reads back as an empty list.
            string text = "<DisztinktCsoportOsztalyok>";
            if (g.DisztinktCsoportOsztalyok != null)
            {
                foreach(DisztinktCsoportOsztaly p in g.DisztinktCsoportOsztalyok)
                {
                    // The loader ignores these attribute names, so only their order has to stay as
                    // it is.
                    XElement text2 = new XElement("DisztinktCsoportOsztaly",
                        new XAttribute("hivID", p.HivID.ToString()),
                        new XAttribute("DisztinktCsopID", p.DisztinktCsopID.ToString()),
                        new XAttribute("OsztalyID", p.OsztalyID.ToString())
                        );
                    text += "\n" + text2.ToString();
                }
            }
            text += "\n</DisztinktCsoportOsztalyok>";
            return text;
        }
    }
}
