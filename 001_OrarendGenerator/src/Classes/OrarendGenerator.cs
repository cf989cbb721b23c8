using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using OrarendGenerator.Classes;
using System.Security.Cryptography;

namespace OrarendGenerator.Classes
{
    /// <summary>
    /// OrarendGeneratorHelper, ez Egy segéd osztáyl az OrarendGeneratorhoz, hogy könnyebben meg lehessen benne határozni
    /// különböző osztályokat stb.
    /// </summary>
    public partial class OrarendGeneratorHelper : IDisposable
    {
    }

    /// <summary>
    /// Az OrarendiTabla osztály ami tárolja a legújabb generált órarend tábla tartalmát. Ebben az osztályba van az OraHely osztály által tárolt tábla is.
    /// </summary>
    public class OrarendiTabla
    {
        /// <summary>
        /// A HivID int érték, az orarendiTábla elem azonosítója.
        /// </summary>
        public int HivID { get; set; }
        /// <summary>
        /// HivEntitasID int érték, ami a rendes entitás azonositója
        /// </summary>
        public int HivEntitasID { get; set; }
        /// <summary>
        /// EntitasTipus, int érték, milyen típusú entitás
        /// </summary>
        public int EntitasTipus { get; set; }
        /// <summary>
        /// OraHelyek, IEnumerable<OraHely> típusú osztály, ez tárolja az órai helyeket, azzal az adattal
        /// hogy egy entitás órai helye milyen szinten lehetséges.
        /// </summary>
        public IEnumerable<OraHely> OraHelyek { get; set; }
        /// <summary>
        /// Prioritas, int érték, ha tanóra a helye akkor, ez mondja meg, hogy milyen sorrendben kell beosztanunk.
        /// </summary>
        public int Prioritas { get; set; }
        /// <summary>
        /// extraprioritas, ez arra való ha egy tanórához több tanóra helykorlátozás is tartozik amikor órarend generálásra kerül a sor,
        /// akkor az nagyobb prioritásszámmal fog kezzelni minden ilyen órarendi elemet
        /// </summary>
        public int ExtraPrioritas { get; set; }
        /// <summary>
        /// Generalt, bool érték, jelzi, hogy az elem generált-e.
        /// </summary>
        public bool Generalt { get; set; }

        public OrarendiTabla()
        {
        }

        /// <summary>
        /// Másolat készítése egy meglévő OrarendiTabla entitásról, az OraHelyeket is lemásolva.
        /// </summary>
        /// <param name="eredeti"></param>
        public OrarendiTabla(OrarendiTabla eredeti)
        {
            HivID = eredeti.HivID;
            EntitasTipus = eredeti.EntitasTipus;
            Prioritas = eredeti.Prioritas;
            HivEntitasID = eredeti.HivEntitasID;
            Generalt = eredeti.Generalt;
            ExtraPrioritas = eredeti.ExtraPrioritas;
            List<OraHely> masolat = new List<OraHely>();
            // The slots are copied one by one so that editing the copy's slots leaves the
            // original's untouched. eredeti.OraHelyek must not be null.
            foreach (OraHely orahely in eredeti.OraHelyek)
            {
                masolat.Add(new OraHely(orahely));
            }
            OraHelyek = masolat;
        }

        /// <summary>
        /// Ha nullból akarjuk vktorként, illetve csak OraHelyekkel létrehozni egy OrarendiTabla entitást, akkor erre igen szükség van.
        /// </summary>
        /// <param name="HivID"></param>
        /// <param name="hivEntitasID"></param>
        /// <param name="EntitasTipus"></param>
        /// <param name="model"></param>
        /// <param name="Generalt"></param>
        public OrarendiTabla(int HivID, int hivEntitasID, int EntitasTipus, List<OraHely> model, bool Generalt = false)
        {
            this.HivID = HivID;
            this.HivEntitasID = hivEntitasID;
            this.EntitasTipus = EntitasTipus;
            // The given list is kept by reference, not copied. Prioritas and ExtraPrioritas stay
            // 0.
            OraHelyek = model;
            this.Generalt = Generalt;
        }

        /// <summary>
        /// Amikor betöltögtetjük az XML-ben lévő órai helyek státuszait.
        /// </summary>
        /// <param name="file">Milyen file-ból olvassunk (byte tömb)</param>
        /// <returns>visszatérünk az OrarendiTabla osztályban tárolt adatokkal amivel tudunk dolgozni</returns>
        public List<OrarendiTabla> LoadFromXML(byte[] file, Generator g)
        {
            // Nap and Ora live outside the loop, so an element with an empty Nap or Ora reuses the
            // value from the previous element.
            int Nap = 0;
            int Ora = 0;
            var readStream = new MemoryStream(file);
            // Setting XmlResolver to null means no external DTD or entity is fetched while
            // reading.
            using (XmlReader reader = new XmlTextReader(readStream) { XmlResolver = null })
            {
                while (reader.ReadToFollowing("OrarendiHely"))
                {
                    // Attributes are read by position, not by name, so their order must stay
                    // EntitasID, EntitasTipus, Nap, Ora, Statusz, Hetirend, as SaveToXML writes them. A
                    // non-numeric value makes int.Parse throw outside the try below, which ends
                    // the whole load.
                    reader.MoveToFirstAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // The entity ID and type are stored on this instance and used as scratch
                        // values for the lookup below.
                        HivEntitasID = int.Parse(reader.Value);
                    }
                    else { HivEntitasID = -1; }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        EntitasTipus = int.Parse(reader.Value);
                    }
                    else { EntitasTipus = -1; }
                    OrarendSzerkesztoOraHelyStatusz mirestatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        Nap = int.Parse(reader.Value);
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        Ora = int.Parse(reader.Value);
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // These names must match the enum's ToString output used by SaveToXML. Any
                        // unknown name falls back to LehetsegesOra.
                        if (reader.Value.Equals("LehetsegesOra")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra; }
                        else if (reader.Value.Equals("KotelezoOra")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.KotelezoOra; }
                        else if (reader.Value.Equals("KorlatozottanLehetsegesOra1")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1; }
                        else if (reader.Value.Equals("KorlatozottanLehetsegesOra2")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2; }
                        else if (reader.Value.Equals("KorlatozottanLehetsegesOra3")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3; }
                        else if (reader.Value.Equals("KorlatozottanLehetsegesOra4")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4; }
                        else if (reader.Value.Equals("KorlatozottanLehetsegesOra5")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5; }
                        else if (reader.Value.Equals("LefoglaltOra")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.LefoglaltOra; }
                        else if (reader.Value.Equals("NemLehetsegesOra")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra; }
                        else if (reader.Value.Equals("VeglegesenUresOra")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra; }
                        else if (reader.Value.Equals("VeglegesOra")) { mirestatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra; }
                        else { mirestatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra; }
                    }
                    else
                    {
                        mirestatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;
                    }
                    // Hetirend follows Statusz; an entry without it sets every week pattern's slot
                    // with that day and hour.
                    int? hetirend = reader.MoveToNextAttribute() && !reader.Value.Equals("") ? int.Parse(reader.Value) : (int?)null;
                    try
                    {
                        // Single throws when no table, or more than one, matches the entity ID and
                        // type. The empty catch then skips just this element.
                        foreach (var item in g.OrarendiTablak.Where(x => x.HivEntitasID == this.HivEntitasID && x.EntitasTipus == EntitasTipus).Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora && (hetirend == null || x.Hetirend == hetirend)))
                        {
                            // Statuses are changed in place on the tables held by g. Slots not
                            // listed in the file keep their current status rather than being
                            // reset.
                            item.OraHelyStatusz = mirestatusz;
                        }
                    }
                    catch
                    {

                    }
                }
            }
            // The new list holds the same table objects as g.OrarendiTablak, not copies.
            List<OrarendiTabla> add2 = new List<OrarendiTabla>(g.OrarendiTablak);
            return add2;
        }

        public string SaveToXML(Generator g)
        {
            // When g.OrarendiTablak is null, only the empty root element is returned.
            string innerstring = "<OrarendiHelyek>";
            if (g.OrarendiTablak != null)
            {
                // Tables whose slots are all LehetsegesOra are skipped, so loading leaves them as
                // they are.
                foreach (OrarendiTabla tabla in g.OrarendiTablak.Where(x => x.OraHelyek.Any(y => y.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.LehetsegesOra)))
                {
                    // Every slot that differs from LehetsegesOra is written with its week pattern.
                    // For example, a slot with Nap 2, Ora 4, Hetirend 1 and Statusz KotelezoOra
                    // is applied on load to that slot alone.
                    foreach (OraHely orahely in tabla.OraHelyek.Where(x => x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.LehetsegesOra ))
                    {
                        XElement model = new XElement("OrarendiHely", new XAttribute("EntitasID", tabla.HivEntitasID.ToString()),
                            new XAttribute("EntitasTipus", tabla.EntitasTipus.ToString()),
                            new XAttribute("Nap", orahely.Nap.ToString()),
                            new XAttribute("Ora", orahely.Ora.ToString()),
                            new XAttribute("Statusz", orahely.OraHelyStatusz.ToString()),
                            new XAttribute("Hetirend", orahely.Hetirend.ToString()));
                        innerstring = innerstring + "\n" + model.ToString();
                    }
                }
            }
            string tovabbitando = innerstring + "\n</OrarendiHelyek>";
            return tovabbitando;

        }
    }

    /// <summary>
    /// Osztaly, ez az osztály tárolja az Osztályok váltózóján belül az osztály adatait és az XML felé
    /// továbbítja az osztályok adatait.
    /// </summary>
    public class Osztaly
    {
        /// <summary>
        /// HivID, az osztály azonosítója
        /// </summary>
        public int HivID { get; set; }
        /// <summary>
        /// Aktiv a felhasználó melyik osztályt szeretné használni az órarend generálásnál.
        /// </summary>
        public bool Aktiv { get; set; }
        /// <summary>
        /// Az osztály neve, szöveges adat.
        /// </summary>
        public string Nev { get; set; }
        /// <summary>
        /// hetirend int érték, az osztály hetirendje.
        /// </summary>
        public int Hetirend { get; set; }
        /// <summary>
        /// Letszam, az osztály létszámát tárolja.
        /// </summary>
        public int Letszam { get; set; }
        /// <summary>
        /// Evfolyam melyik évfolyam az osztály.
        /// </summary>
        public string Evfolyam { get; set; }

        public Osztaly()
        {
        }

        public Osztaly(Osztaly eredeti)
        {
            HivID = eredeti.HivID;
            Aktiv = eredeti.Aktiv;
            Nev = eredeti.Nev;
            this.Hetirend = eredeti.Hetirend;
            Letszam = eredeti.Letszam;
            this.Evfolyam = eredeti.Evfolyam;
        }

        public Osztaly(int HivID, bool aktiv, string OsztalyNev, int hetirend, int letszam, string Evfolyam)
        {
            this.HivID = HivID;
            this.Aktiv = aktiv;
            Nev = OsztalyNev;
            this.Hetirend = hetirend;
            Letszam = letszam;
            this.Evfolyam = Evfolyam;
        }

        public List<Osztaly> LoadFromXML(byte[] file)
        {
            var readStream = new MemoryStream(file);
            var Osztalyok = new List<Osztaly>();
            using (XmlReader reader = new XmlTextReader(readStream) { XmlResolver = null })
            {
                while (reader.ReadToFollowing("Osztaly"))
                {
                    // Attributes are read by position in the order hivID, aktiv, OsztalyNev,
                    // Hetirend, Letszam, Evfolyam, matching SaveToXML. An empty value becomes -1,
                    // false or "".
                    reader.MoveToFirstAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // This instance's properties are used as scratch fields, so after loading
                        // they hold the last record's values.
                        HivID = int.Parse(reader.Value);
                    }
                    else { HivID = -1; }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // bool.Parse accepts "True" and "False" in any case, which covers what
                        // Aktiv.ToString() writes. Any other text throws.
                        Aktiv = bool.Parse(reader.Value);
                    }
                    else { Aktiv = false; }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        Nev = reader.Value;
                    }
                    else { Nev = ""; }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.Hetirend = int.Parse(reader.Value);
                    }
                    else { this.Hetirend = -1; }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        Letszam = int.Parse(reader.Value);
                    }
                    else { Letszam = -1; }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.Evfolyam = reader.Value;
                    }
                    else { this.Evfolyam = ""; }
                    // Each record becomes a new Osztaly, so the returned items do not share state
                    // with this instance.
                    Osztalyok.Add(new Osztaly(HivID, Aktiv, Nev, this.Hetirend, Letszam, this.Evfolyam));
                }
            }
            return Osztalyok;
        }

        public string SaveToXML(Generator g)
        {
            // An empty or null g.Osztalyok still produces a valid empty root element.
            string ret = "<Osztalyok>";
            if (g.Osztalyok != null)
            {
                foreach (Osztaly n in g.Osztalyok)
                {
                    // Nev and Evfolyam must not be null here. XAttribute rejects a null value, and
                    // Evfolyam.ToString() needs an instance.
                    XElement model = new XElement("Osztaly", new XAttribute("hivID", n.HivID.ToString()),
                            new XAttribute("aktiv", n.Aktiv.ToString()),
                            new XAttribute("OsztalyNev", n.Nev),
                            new XAttribute("Hetirend", n.Hetirend.ToString()),
                            new XAttribute("Letszam", n.Letszam.ToString()),
                            new XAttribute("Evfolyam", n.Evfolyam.ToString()));
                    ret = ret + "\n" + model.ToString();
                }
            }
            ret += "\n</Osztalyok>";
            return ret;
        }
    }
}
