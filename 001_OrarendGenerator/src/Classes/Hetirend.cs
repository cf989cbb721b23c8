/*
 * Holds records of a string Nev and an integer Szam and converts lists of them to and from XML
 * text. LoadFromXML reads the two attributes of each Hetirend element by position into this
 * instance's properties and appends a copy. SaveToXML writes the Generator's list as Nev, then
 * Szam, inside a Hetirendek root, which the loader's exact-name search does not match.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.IO;

namespace OrarendGenerator.Classes
{
    public class Hetirend
    {
        public string Nev { get; set; }  
        public int Szam { get; set; }

        public Hetirend()
        {
        }
        public Hetirend(Hetirend eredeti)
        {
            this.Nev = eredeti.Nev;
            this.Szam = eredeti.Szam;
        }
        public Hetirend(string Nev, int Szam)
        {
            this.Nev = Nev;
            this.Szam = Szam;
        }


        public List<Hetirend> LoadFromXML(Byte[] file)
        {
            Stream stream = new MemoryStream(file);
            List<Hetirend> newHetirend = new List<Hetirend>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                reader.XmlResolver = null;

                while (reader.ReadToFollowing("Hetirend"))
                {

                    // On an element node, MoveToNextAttribute behaves like MoveToFirstAttribute,
                    // so this lands on the first attribute, Nev.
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
                        // Empty text gives -1; non-numeric text makes Int32.Parse throw
                        // FormatException.
                        this.Szam = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.Szam = -1;
                    }
                    // The copy keeps this entry unchanged when the next element overwrites Nev and
                    // Szam.
                    newHetirend.Add(new Hetirend(this.Nev, this.Szam));
                }
            }
            return newHetirend;
        }

        public String SaveToXML(Generator g)
        {
            string text = "<Hetirendek>";
            if (g.Hetirendek != null)
            {
                foreach (Hetirend h in g.Hetirendek)
                {
                    // Nev must be non-null because XAttribute rejects a null value.
                    XElement text2 = new XElement("Hetirend",
                        new XAttribute("Nev", h.Nev),
                        new XAttribute("Szam", h.Szam.ToString())
                        );
                    text += "\n" + text2.ToString();
                }
            }
            text += "\n</Hetirendek>";
            return text;
        }
    }
}
