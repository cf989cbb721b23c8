/*
 * Describes a teacher record and moves lists of such records between XML and memory. LoadFromXML
 * walks the Pedagogus elements in a byte buffer and reads seven attributes by position into this
 * instance's properties. For each element it adds a fresh object built from those properties, so
 * the called object ends up holding the last element's values. SaveToXML writes g.Pedagogusok in
 * the same attribute order under a Pedagogusok root. Some attribute names differ from the property
 * names, which does not matter because loading never checks the names.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System;

namespace OrarendGenerator.Classes
{
    public class Pedagogus
    {
        public int HivID { get; set; }
        public bool Aktiv { get; set; } 
        public bool OrakEgyben { get; set; }
        public bool OrakSzunettel { get; set; }
        public string Nev { get; set; }
        public DateTime SzuletesiDatum { get; set; }
        public int HetiNapszam { get; set; }

        public Pedagogus()
        {
            
        }

        public Pedagogus(Pedagogus eredeti)
        {
            HivID = eredeti.HivID;
            Aktiv = eredeti.Aktiv;
            OrakEgyben = eredeti.OrakEgyben;
            OrakSzunettel = eredeti.OrakSzunettel;
            Nev = eredeti.Nev;
            SzuletesiDatum = eredeti.SzuletesiDatum;
            HetiNapszam = eredeti.HetiNapszam;
        }

        public Pedagogus(int HivID, bool aktiv, bool OrakEgyben, bool OrakSzunettel, string PedagogusNev, DateTime SzuletesiDatum, int HetiNapszam)
        {
            this.HivID = HivID;
            this.Aktiv = aktiv;
            this.OrakEgyben = OrakEgyben;
            this.OrakSzunettel = OrakSzunettel;
            this.Nev = PedagogusNev;
            this.SzuletesiDatum = SzuletesiDatum;
            this.HetiNapszam = HetiNapszam;
        }

        // ============ FILEKEZELÉS =============
        public List<Pedagogus> LoadFromXML(byte[] file)
        {
            MemoryStream stream = new MemoryStream(file);
            List<Pedagogus> ret = new List<Pedagogus>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                // With no resolver, external DTDs or entities referenced by the buffer are not
                // fetched.
                reader.XmlResolver = null;
                while (reader.ReadToFollowing("Pedagogus"))
                {
                    reader.MoveToFirstAttribute();
                    // An empty numeric or boolean attribute falls back to -1 or false. Any other
                    // unparsable value throws out of the method, because only the last attribute
                    // is guarded.
                    if (!reader.Value.Equals("")) HivID = int.Parse(reader.Value);
                    else HivID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.Aktiv = bool.Parse(reader.Value);
                    else this.Aktiv = false;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.Nev = reader.Value;
                    else this.Nev = "";
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.OrakEgyben = bool.Parse(reader.Value);
                    else this.OrakEgyben = false;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.OrakSzunettel = bool.Parse(reader.Value);
                    else this.OrakSzunettel = false;
                    reader.MoveToNextAttribute();
                    // The date is parsed with the current culture, which matches ToShortDateString
                    // on save. An empty value gives the moment of loading.
                    if (!reader.Value.Equals("")) this.SzuletesiDatum = DateTime.Parse(reader.Value);
                    else this.SzuletesiDatum = DateTime.Now;
                    // When HetiNapszam is absent, MoveToNextAttribute fails and leaves the reader
                    // on SzuletesiDatum. int.Parse of that date text then throws, and the weekly
                    // day count becomes 0.
                    try
                    {
                        reader.MoveToNextAttribute();
                        if (!reader.Value.Equals("")) this.HetiNapszam = int.Parse(reader.Value);
                        else this.HetiNapszam = 0;
                    }
                    catch
                    {
                        this.HetiNapszam = 0;
                    }
                    

                    // A new object is added rather than this instance, so entries already in the
                    // list are not overwritten when the next element is read.
                    ret.Add(new Pedagogus(HivID, Aktiv, OrakEgyben, OrakSzunettel, Nev, SzuletesiDatum, HetiNapszam));
                }
            }

            return ret;
        }

        public string SaveToXML(Generator g)
        {
            string ret = "<Pedagogusok>";
            if (g.Pedagogusok != null)
            {
                foreach (Pedagogus p in g.Pedagogusok)
                {
                    // The order must stay HivID, Aktiv, Nev, OrakEgyben, OrakSzunettel,
                    // SzuletesiDatum, HetiNapszam, because LoadFromXML maps attributes by
                    // position. ToShortDateString keeps only the date, so any time of day is lost
                    // on a round trip.
                    XElement node = new XElement("Pedagogus",
                        new XAttribute("hivID", p.HivID.ToString()),
                        new XAttribute("aktiv", p.Aktiv.ToString()),
                        new XAttribute("PedagogusNev", p.Nev.ToString()),
                        new XAttribute("OrakEgyhuzamban", p.OrakEgyben.ToString()),
                        new XAttribute("OrakSzunettel", p.OrakSzunettel.ToString()),
                        new XAttribute("SzuletesiDatum", p.SzuletesiDatum.ToShortDateString()),
                        new XAttribute("HetiNapszam", p.HetiNapszam.ToString())
                    );
                    ret = ret + "\n" + node.ToString();
                }
            }
            ret = ret + "\n</Pedagogusok>";

            return ret;
        }
    }
}
