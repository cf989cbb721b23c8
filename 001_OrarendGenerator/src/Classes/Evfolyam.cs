/*
 * Holds records of an integer HivID, a bool Aktiv, a string Nev and an integer Letszam, and
 * converts lists of them to and from XML text. LoadFromXML finds Evfolyam elements, reads their
 * four attributes by position into the instance's own properties and appends a copy of each.
 * Afterwards the instance reflects the last element read. SaveToXML writes the Generator's list in
 * that attribute order inside an Evfolyamok root, a name the loader's exact match does not pick
 * up.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Linq;

namespace OrarendGenerator.Classes
{
    public class Evfolyam
    {
        public int HivID { get; set; }
        public bool Aktiv { get; set; }
        public string Nev { get; set; }
        public int Letszam { get; set; }

        public Evfolyam()
        {
        }
        public Evfolyam(Evfolyam eredeti)
        {
            this.HivID = eredeti.HivID;
            this.Aktiv = eredeti.Aktiv;
            this.Nev = eredeti.Nev;
            this.Letszam = eredeti.Letszam;
        }
        /// <summary>
        /// The OsztalyNev parameter is stored in Nev.
        /// </summary>
        public Evfolyam(int HivID, bool aktiv, string OsztalyNev, int letszam)
        {
            this.HivID = HivID;
            this.Aktiv = aktiv;
            this.Nev = OsztalyNev;
            this.Letszam = letszam;
        }


        public List<Evfolyam> LoadFromXML(Byte[] file)
        {
            Stream stream = new MemoryStream(file);
            List<Evfolyam> newEv = new List<Evfolyam>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                reader.XmlResolver = null;

                while (reader.ReadToFollowing("Evfolyam"))
                {
                    // Order is hivID, aktiv, EvfolyamNev, Letszam. Only the order matters; the
                    // names are never compared.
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
                        // Boolean.Parse reads the "True" or "False" that bool.ToString wrote;
                        // other text throws FormatException.
                        this.Aktiv = Boolean.Parse(reader.Value);
                    }
                    else
                    {
                        this.Aktiv = false;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.Nev = reader.Value;
                    }
                    else
                    {
                        this.Nev = "";
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // An empty Letszam falls back to -1 here, whereas Csoport gives 0 in the
                        // same case.
                        this.Letszam = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.Letszam = -1;
                    }
                    // Copying from the scratch fields keeps earlier list entries unchanged when
                    // the next element is parsed.
                    newEv.Add(new Evfolyam(this.HivID, this.Aktiv, this.Nev, this.Letszam));
                }
            }
            return newEv;
        }
        public String SaveToXML(Generator g)
        {
            string text = "<Evfolyamok>";
            if (g.Evfolyamok != null)
            {
                foreach (Evfolyam e in g.Evfolyamok)
                {
                    // Nev is passed in as it is, so a null name makes XAttribute throw
                    // ArgumentNullException.
                    XElement text2 = new XElement("Evfolyam",
                        new XAttribute("hivID", e.HivID.ToString()),
                        new XAttribute("aktiv", e.Aktiv.ToString()),
                        new XAttribute("EvfolyamNev", e.Nev),
                        new XAttribute("Letszam", e.Letszam.ToString())
                        );
                    text += "\n" + text2.ToString();
                }
            }
            text += "\n</Evfolyamok>";
            return text;
        }
    }
}
