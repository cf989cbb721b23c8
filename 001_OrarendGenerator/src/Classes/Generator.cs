/*
 * Holds a school timetable model in memory: settings, entities, their link and room tables, and
 * one slot table per entity. From these it derives ids, default slot tables, group links, display
 * names and check messages. Data comes in through the Add methods or LoadModelByXml and goes out
 * through SaveToXML. The copy constructor snapshots everything, so CsoportOsztalyGeneration can
 * hand back the untouched state after a failure. Tables are matched to entities only through
 * Tablaja, which DefaultOrarendiTablakGen, TanoraNeve and SzabadHelyek all rely on.
 */
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace OrarendGenerator
{
    /// <summary>
    /// The whole timetable model: the school's settings, its entities, their room links and the
    /// timetable tables, with the state of a generation run. Every list is non-null from
    /// construction on; entities are added through the Add methods and numbered by the Generate
    /// methods.
    /// </summary>
    public class Generator
    {
        public Intezmeny Intezmeny { get; set; }
        public List<Hetirend> Hetirendek { get; set; }
        public List<Evfolyam> Evfolyamok { get; set; }
        public List<Osztaly> Osztalyok { get; set; }
        public List<Csoport> Csoportok { get; set; }
        /// <summary>
        /// Group-to-class links; the OsztalyBontott flag of a link marks a group that splits that
        /// class, which DisztinktCsoportGenerate reads.
        /// </summary>
        public List<CsoportOsztaly> CsoportOsztalyok { get; set; }
        public List<DisztinktCsoport> DisztinktCsoportok { get; set; }
        public List<DisztinktCsoportOsztaly> DisztinktCsoportOsztalyok { get; set; }
        public List<Pedagogus> Pedagogusok { get; set; }
        public List<Tantargy> Tantargyak { get; set; }
        public List<Terem> Termek { get; set; }
        public List<Tanora> Tanorak { get; set; }
        public List<Tantargyfelosztas> Tantargyfelosztasok { get; set; }
        public List<TanuloBesorolas> TanuloBesorolasok { get; set; }
        public List<OsztalyTerem> OsztalyTermek { get; set; }
        public List<CsoportTerem> CsoportTermek { get; set; }
        public List<TantargyTerem> TantargyTermek { get; set; }
        public List<PedagogusTermek> PedagogusTermek { get; set; }
        public List<TantargyfelosztasTermek> TantargyfelosztasTermek { get; set; }
        /// <summary>
        /// Each table is identified by EntitasTipus plus HivEntitasID, not by its own HivID, which
        /// only keeps tables apart.
        /// </summary>
        public List<OrarendiTabla> OrarendiTablak { get; set; }

        /// <summary>
        /// True once a generation run has ended with a timetable, fully or partially.
        /// </summary>
        public bool Kesz { get; set; }
        /// <summary>
        /// The messages of a run for the user.
        /// </summary>
        public List<string> SzabalyList { get; set; }
        /// <summary>
        /// A run stuck with at least this percentage of the hours placed ends partially.
        /// </summary>
        public int MinimumReadyStatus { get; set; }
        /// <summary>
        /// Free periods are allowed, so mandatory class slots may stay empty.
        /// </summary>
        public bool SzabadLyukasora { get; set; }
        public bool FinishedPartially { get; set; }
        public int FinishedPercentage { get; set; }

        /// <summary>
        /// Log lines collected by AddLog; each copy made by the copy constructor gets its own list,
        /// so later lines added to one do not appear in the other.
        /// </summary>
        private List<string> naplo;

        public Generator()
        {
            Intezmeny = new Intezmeny();
            // The "every week" rotation is always there; imported rotations are numbered after it.
            Hetirendek = new List<Hetirend> { new Hetirend("Minden héten", 0) };
            Evfolyamok = new List<Evfolyam>();
            Osztalyok = new List<Osztaly>();
            Csoportok = new List<Csoport>();
            CsoportOsztalyok = new List<CsoportOsztaly>();
            DisztinktCsoportok = new List<DisztinktCsoport>();
            DisztinktCsoportOsztalyok = new List<DisztinktCsoportOsztaly>();
            Pedagogusok = new List<Pedagogus>();
            Tantargyak = new List<Tantargy>();
            Termek = new List<Terem>();
            Tanorak = new List<Tanora>();
            Tantargyfelosztasok = new List<Tantargyfelosztas>();
            TanuloBesorolasok = new List<TanuloBesorolas>();
            OsztalyTermek = new List<OsztalyTerem>();
            CsoportTermek = new List<CsoportTerem>();
            TantargyTermek = new List<TantargyTerem>();
            PedagogusTermek = new List<PedagogusTermek>();
            TantargyfelosztasTermek = new List<TantargyfelosztasTermek>();
            OrarendiTablak = new List<OrarendiTabla>();
            SzabalyList = new List<string>();
            // MinimumReadyStatus starts at 100, the top of the percentage range.
            MinimumReadyStatus = 100;
            naplo = new List<string>();
        }

        /// <summary>
        /// Deep copy: the copy shares no entity, slot or list with the original, so the original
        /// can be kept as the state to return to.
        /// </summary>
        public Generator(Generator eredeti)
        {
            Intezmeny = new Intezmeny(eredeti.Intezmeny);
            Hetirendek = eredeti.Hetirendek.Select(x => new Hetirend(x)).ToList();
            Evfolyamok = eredeti.Evfolyamok.Select(x => new Evfolyam(x)).ToList();
            Osztalyok = eredeti.Osztalyok.Select(x => new Osztaly(x)).ToList();
            Csoportok = eredeti.Csoportok.Select(x => new Csoport(x)).ToList();
            CsoportOsztalyok = eredeti.CsoportOsztalyok.Select(x => new CsoportOsztaly(x)).ToList();
            DisztinktCsoportok = eredeti.DisztinktCsoportok.Select(x => new DisztinktCsoport(x)).ToList();
            DisztinktCsoportOsztalyok = eredeti.DisztinktCsoportOsztalyok.Select(x => new DisztinktCsoportOsztaly(x)).ToList();
            Pedagogusok = eredeti.Pedagogusok.Select(x => new Pedagogus(x)).ToList();
            Tantargyak = eredeti.Tantargyak.Select(x => new Tantargy(x)).ToList();
            Termek = eredeti.Termek.Select(x => new Terem(x)).ToList();
            Tanorak = eredeti.Tanorak.Select(x => new Tanora(x)).ToList();
            Tantargyfelosztasok = eredeti.Tantargyfelosztasok.Select(x => new Tantargyfelosztas(x)).ToList();
            TanuloBesorolasok = eredeti.TanuloBesorolasok.Select(x => new TanuloBesorolas(x)).ToList();
            OsztalyTermek = eredeti.OsztalyTermek.Select(x => new OsztalyTerem(x)).ToList();
            CsoportTermek = eredeti.CsoportTermek.Select(x => new CsoportTerem(x)).ToList();
            TantargyTermek = eredeti.TantargyTermek.Select(x => new TantargyTerem(x)).ToList();
            PedagogusTermek = eredeti.PedagogusTermek.Select(x => new PedagogusTermek(x)).ToList();
            TantargyfelosztasTermek = eredeti.TantargyfelosztasTermek.Select(x => new TantargyfelosztasTermek(x)).ToList();
            OrarendiTablak = eredeti.OrarendiTablak.Select(x => new OrarendiTabla(x)).ToList();
            Kesz = eredeti.Kesz;
            // The string lists are copied into new lists; the strings themselves need no copy
            // because they are immutable.
            SzabalyList = new List<string>(eredeti.SzabalyList);
            MinimumReadyStatus = eredeti.MinimumReadyStatus;
            SzabadLyukasora = eredeti.SzabadLyukasora;
            FinishedPartially = eredeti.FinishedPartially;
            FinishedPercentage = eredeti.FinishedPercentage;
            naplo = new List<string>(eredeti.naplo);
        }

        public void AddLog(string sor)
        {
            naplo.Add(sor);
        }

        public void AddHetirend(Hetirend x) { Hetirendek.Add(x); }
        public void AddOsztaly(Osztaly x) { Osztalyok.Add(x); }
        public void AddCsoport(Csoport x) { Csoportok.Add(x); }
        public void AddCsoportOsztaly(CsoportOsztaly x) { CsoportOsztalyok.Add(x); }
        public void AddDisztinktCsoport(DisztinktCsoport x) { DisztinktCsoportok.Add(x); }
        public void AddDisztinktCsoportOsztaly(DisztinktCsoportOsztaly x) { DisztinktCsoportOsztalyok.Add(x); }
        public void AddPedagogus(Pedagogus x) { Pedagogusok.Add(x); }
        public void AddTantargy(Tantargy x) { Tantargyak.Add(x); }
        public void AddTerem(Terem x) { Termek.Add(x); }
        public void AddTanora(Tanora x) { Tanorak.Add(x); }
        public void AddTantargyfelosztas(Tantargyfelosztas x) { Tantargyfelosztasok.Add(x); }
        public void AddTanuloBesorolas(TanuloBesorolas x) { TanuloBesorolasok.Add(x); }
        public void AddOsztalyTerem(OsztalyTerem x) { OsztalyTermek.Add(x); }
        public void AddCsoportTerem(CsoportTerem x) { CsoportTermek.Add(x); }
        public void AddTantargyTerem(TantargyTerem x) { TantargyTermek.Add(x); }
        public void AddPedagogusTermek(PedagogusTermek x) { PedagogusTermek.Add(x); }
        public void AddTantargyfelosztasTermek(TantargyfelosztasTermek x) { TantargyfelosztasTermek.Add(x); }

        /// <summary>
        /// Callers add copies of existing tables, so the table gets a fresh HivID to keep table
        /// ids unique.
        /// </summary>
        public void AddOrarendiTabla(OrarendiTabla x)
        {
            // Whatever HivID the caller set is overwritten. For example, with tables numbered 3
            // and 7 the added table gets 8.
            x.HivID = KovetkezoId(OrarendiTablak.Select(y => y.HivID));
            OrarendiTablak.Add(x);
        }

        /// <summary>
        /// The next free id is one above the largest, so it is never 0 and survives a reload.
        /// </summary>
        private static int KovetkezoId(IEnumerable<int> idk)
        {
            // Examples: ids {2, 5, 9} give 10, and an empty list gives 1. Gaps are not reused:
            // after removing 9 from {2, 5, 9}, the next id is 6.
            return (idk.Any() ? idk.Max() : 0) + 1;
        }

        /// <summary>
        /// These methods only compute the next id and reserve nothing. Two calls made before the
        /// entity is added return the same number, so each call must be followed by its Add before
        /// the next call.
        /// </summary>
        public int GenerateOsztalyId() { return KovetkezoId(Osztalyok.Select(x => x.HivID)); }
        public int GenerateCsoportId() { return KovetkezoId(Csoportok.Select(x => x.HivID)); }
        public int GenerateCsoportOsztalyId() { return KovetkezoId(CsoportOsztalyok.Select(x => x.HivID)); }
        public int GenerateDisztinktCsoportId() { return KovetkezoId(DisztinktCsoportok.Select(x => x.HivID)); }
        public int GenerateDisztinktCsoportOsztalyId() { return KovetkezoId(DisztinktCsoportOsztalyok.Select(x => x.HivID)); }
        public int GeneratePedagogusId() { return KovetkezoId(Pedagogusok.Select(x => x.HivID)); }
        public int GenerateTantargyId() { return KovetkezoId(Tantargyak.Select(x => x.HivID)); }
        public int GenerateTeremId() { return KovetkezoId(Termek.Select(x => x.HivID)); }
        public int GenerateTanoraId() { return KovetkezoId(Tanorak.Select(x => x.HivID)); }
        public int GenerateTantargyfelosztasokId() { return KovetkezoId(Tantargyfelosztasok.Select(x => x.HivID)); }
        public int GenerateOsztalyTermekId() { return KovetkezoId(OsztalyTermek.Select(x => x.HivID)); }
        public int GenerateCsoportTermekId() { return KovetkezoId(CsoportTermek.Select(x => x.HivID)); }
        public int GenerateTantargyTermekId() { return KovetkezoId(TantargyTermek.Select(x => x.HivID)); }
        public int GeneratePedagogusTermekId() { return KovetkezoId(PedagogusTermek.Select(x => x.HivID)); }
        public int GenerateTantargyfelosztasTermekId() { return KovetkezoId(TantargyfelosztasTermek.Select(x => x.HivID)); }

        //============ FILEKEZELES==============

        /// <summary>
        /// The whole model under one root element. With teljes the slot statuses of the timetable
        /// tables are written too.
        /// </summary>
        public string SaveToXML(bool teljes)
        {
            // Each type's SaveToXML is called on a fresh empty instance and given this generator,
            // so it writes the whole list of that type from here. The section order is fixed by
            // these lines.
            StringBuilder sb = new StringBuilder("<Orarend>\n");
            sb.AppendLine(new Intezmeny().SaveToXML(this));
            sb.AppendLine(new Hetirend().SaveToXML(this));
            sb.AppendLine(new Evfolyam().SaveToXML(this));
            sb.AppendLine(new Osztaly().SaveToXML(this));
            sb.AppendLine(new Csoport().SaveToXML(this));
            sb.AppendLine(new CsoportOsztaly().SaveToXML(this));
            sb.AppendLine(new DisztinktCsoport().SaveToXML(this));
            sb.AppendLine(new DisztinktCsoportOsztaly().SaveToXML(this));
            sb.AppendLine(new Pedagogus().SaveToXML(this));
            sb.AppendLine(new Tantargy().SaveToXML(this));
            sb.AppendLine(new Terem().SaveToXML(this));
            sb.AppendLine(new Tanora().SaveToXML(this));
            sb.AppendLine(new Tantargyfelosztas().SaveToXML(this));
            sb.AppendLine(new TanuloBesorolas().SaveToXML(this));
            sb.AppendLine(new OsztalyTerem().SaveToXML(this));
            sb.AppendLine(new CsoportTerem().SaveToXML(this));
            sb.AppendLine(new TantargyTerem().SaveToXML(this));
            sb.AppendLine(new PedagogusTermek().SaveToXML(this));
            sb.AppendLine(new TantargyfelosztasTermek().SaveToXML(this));
            // Without teljes, no timetable table section is written at all.
            if (teljes)
                sb.AppendLine(new OrarendiTabla().SaveToXML(this));
            sb.Append("</Orarend>");
            return sb.ToString();
        }

        /// <summary>
        /// Every loader scans the whole file for its own elements. The tables are built afresh
        /// and only then take the saved statuses.
        /// </summary>
        public void LoadModelByXml(byte[] file)
        {
            // Intezmeny and Hetirendek are loaded before the tables are built at the end, because
            // UresOrahelyek reads the day range, the period range and the rotations when it
            // creates slots.
            Intezmeny = new Intezmeny().LoadFromXML(file);
            List<Hetirend> hetirendek = new Hetirend().LoadFromXML(file);
            // An empty rotation list from the file keeps the current rotations. On a fresh
            // Generator that is the single every-week entry.
            if (hetirendek.Any())
                Hetirendek = hetirendek;
            Evfolyamok = new Evfolyam().LoadFromXML(file);
            Osztalyok = new Osztaly().LoadFromXML(file);
            Csoportok = new Csoport().LoadFromXML(file);
            CsoportOsztalyok = new CsoportOsztaly().LoadFromXML(file);
            DisztinktCsoportok = new DisztinktCsoport().LoadFromXML(file);
            DisztinktCsoportOsztalyok = new DisztinktCsoportOsztaly().LoadFromXML(file);
            Pedagogusok = new Pedagogus().LoadFromXML(file);
            Tantargyak = new Tantargy().LoadFromXML(file);
            Termek = new Terem().LoadFromXML(file);
            Tanorak = new Tanora().LoadFromXML(file);
            Tantargyfelosztasok = new Tantargyfelosztas().LoadFromXML(file);
            TanuloBesorolasok = new TanuloBesorolas().LoadFromXML(file);
            OsztalyTermek = new OsztalyTerem().LoadFromXML(file);
            CsoportTermek = new CsoportTerem().LoadFromXML(file);
            TantargyTermek = new TantargyTerem().LoadFromXML(file);
            PedagogusTermek = new PedagogusTermek().LoadFromXML(file);
            TantargyfelosztasTermek = new TantargyfelosztasTermek().LoadFromXML(file);
            // Tables from the previous model are dropped first. DefaultOrarendiTablakGen then
            // builds one fresh table per loaded entity, numbered from 1, instead of keeping tables
            // that belong to old entities.
            OrarendiTablak = new List<OrarendiTabla>();
            DefaultOrarendiTablakGen(this);
            OrarendiTablak = new OrarendiTabla().LoadFromXML(file, this);
        }

        //============ ORARENDI TABLAK==============

        /// <summary>
        /// Whether tabla is the table of entity id of type tipus; a placed lesson's table (type 1)
        /// is its lesson's table too.
        /// </summary>
        private static bool Tablaja(OrarendiTabla tabla, int tipus, int id)
        {
            // A query for lesson 12 matches a table of type Tanora or of type Ures whose entity id
            // is 12. If both exist, SzabadHelyek sees two tables and reports -1, and
            // DefaultOrarendiTablakGen adds no further table.
            return tabla.HivEntitasID == id && (tabla.EntitasTipus == tipus ||
                tipus == (int)OrarendTipusEnum.Tanora && tabla.EntitasTipus == (int)OrarendTipusEnum.Ures);
        }

        /// <summary>
        /// One slot for every day, period and week rotation, all free.
        /// </summary>
        private List<OraHely> UresOrahelyek(Generator g)
        {
            List<OraHely> orahelyek = new List<OraHely>();
            // The union with 0 keeps week-0 slots even when no rotation numbered 0 is in the list,
            // and it drops a duplicate 0. For example, days 1–5, periods 1–8 and rotations 0, 1, 2
            // give 5 × 8 × 3 = 120 slots.
            List<int> hetirendek = g.Hetirendek.Select(x => x.Szam).Union(new[] { 0 }).OrderBy(x => x).ToList();
            // Both ranges are inclusive. A first day after the last day yields no slots.
            for (int nap = g.Intezmeny.LegelsoNap; nap <= g.Intezmeny.LegutolsoNap; nap++)
                for (int ora = g.Intezmeny.LegelsoOra; ora <= g.Intezmeny.LegutolsoOra; ora++)
                    foreach (int hetirend in hetirendek)
                        orahelyek.Add(new OraHely(nap, ora, hetirend, OrarendSzerkesztoOraHelyStatusz.LehetsegesOra));
            return orahelyek;
        }

        /// <summary>
        /// Gives every entity, active or not, its one timetable table. Existing tables are kept as
        /// they are; only the missing ones are added.
        /// </summary>
        public Generator DefaultOrarendiTablakGen(Generator g)
        {
            // The order of this list sets the order in which missing tables are added, and
            // therefore their HivIDs.
            List<Tuple<int, IEnumerable<int>>> entitasok = new List<Tuple<int, IEnumerable<int>>>
            {
                Tuple.Create((int)OrarendTipusEnum.Tanora, g.Tanorak.Select(x => x.HivID)),
                Tuple.Create((int)OrarendTipusEnum.Pedagogus, g.Pedagogusok.Select(x => x.HivID)),
                Tuple.Create((int)OrarendTipusEnum.Tantargy, g.Tantargyak.Select(x => x.HivID)),
                Tuple.Create((int)OrarendTipusEnum.Csoport, g.Csoportok.Select(x => x.HivID)),
                Tuple.Create((int)OrarendTipusEnum.Osztaly, g.Osztalyok.Select(x => x.HivID)),
                Tuple.Create((int)OrarendTipusEnum.Terem, g.Termek.Select(x => x.HivID))
            };
            foreach (var entitas in entitasok)
            {
                foreach (int id in entitas.Item2.ToList())
                {
                    // Because the test goes through Tablaja, a lesson that already has a
                    // placed-lesson table gets no second one. The 0 passed as the table id is
                    // replaced inside AddOrarendiTabla.
                    if (!g.OrarendiTablak.Any(x => Tablaja(x, entitas.Item1, id)))
                        g.AddOrarendiTabla(new OrarendiTabla(0, id, entitas.Item1, UresOrahelyek(g)));
                }
            }
            // The same g that was changed is returned, not a copy.
            return g;
        }

        /// <summary>
        /// The default slots of a class: each day, from the first period, as many mandatory slots
        /// as the class's weekly hours spread over the days give; the rest are free.
        /// </summary>
        public List<OraHely> DefaultOrahelyModelForOsztaly(Generator g, int osztalyHivId)
        {
            List<OraHely> orahelyek = UresOrahelyek(g);
            List<int> csoportok = g.CsoportOsztalyok.Where(x => x.OsztalyID == osztalyHivId).Select(x => x.CsoportID).ToList();
            // Only active lessons count toward the class's hours.
            List<Tanora> tanorak = g.Tanorak.Where(x => x.Aktiv).ToList();
            // Lessons with group id 0 are the whole-class lessons.
            double oraszam = tanorak.Where(x => x.HivOsztalyID == osztalyHivId && x.HivCsoportID == 0).Sum(x => x.Oraszam);
            // Groups of one parallel set share their hours; a group outside a set counts alone.
            oraszam += g.Csoportok.Where(x => x.Aktiv && csoportok.Contains(x.HivID))
                .GroupBy(x => x.DisztinktCsopID > 0 ? -x.DisztinktCsopID : x.HivID)
                .Select(cs => cs.Max(y => tanorak.Where(t => t.HivCsoportID == y.HivID).Sum(t => t.Oraszam)))
                .DefaultIfEmpty(0).Sum();
            int napok = g.Intezmeny.LegutolsoNap - g.Intezmeny.LegelsoNap + 1;
            int orak = g.Intezmeny.LegutolsoOra - g.Intezmeny.LegelsoOra + 1;
            // Hours are floored and capped at the slots in a week. Example: 5 days × 8 periods
            // with 23.5 hours gives min(23, 40) = 23.
            int osszes = Math.Min((int)Math.Floor(oraszam), napok * orak);
            for (int nap = 0; nap < napok; nap++)
            {
                // The remainder goes one by one to the first days. With 23 hours over 5 days, 23 /
                // 5 = 4 remainder 3, so days 0–2 get 5 slots and days 3–4 get 4.
                int aznap = osszes / napok + (nap < osszes % napok ? 1 : 0);
                // Periods LegelsoOra up to LegelsoOra + aznap − 1 become mandatory in every
                // rotation's slots, not only in week 0.
                foreach (OraHely orahely in orahelyek.Where(x => x.Nap == g.Intezmeny.LegelsoNap + nap && x.Ora < g.Intezmeny.LegelsoOra + aznap))
                    orahely.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KotelezoOra;
            }
            return orahelyek;
        }

        /// <summary>
        /// A lesson with more separate placements than days must take two of them on one day.
        /// </summary>
        public void TanorakAznapiBeallitasa()
        {
            int napok = Intezmeny.LegutolsoNap - Intezmeny.LegelsoNap + 1;
            foreach (Tanora tanora in Tanorak)
            {
                // A double lesson counts as one placement. Example: 5 days, Oraszam 7 and
                // DuplaOraszam 1 give 6 placements, more than 5. The flag is only ever set here,
                // never cleared.
                if (tanora.Oraszam - tanora.DuplaOraszam > napok)
                    tanora.LehetAznap = true;
            }
        }

        //============ CSOPORTOK==============

        /// <summary>
        /// Links every group to the classes of its students. A group whose students all come from
        /// one class splits that class.
        /// </summary>
        public Generator CsoportOsztalyGeneration(Generator g)
        {
            // Snapshot taken before any link is added. If an exception occurs, the snapshot is
            // returned while g keeps the links added so far, so callers must use the return value.
            Generator eredeti = new Generator(g);
            try
            {
                foreach (Csoport csoport in g.Csoportok)
                {
                    List<string> tanulok = g.TanuloBesorolasok.Where(x => x.CsoportId == csoport.HivID).Select(x => x.Oktazon).ToList();
                    // The same assignment list holds class entries (OsztalyId > 0) and group
                    // entries. A group's classes are the classes of its students. For example,
                    // students from classes 3 and 5 give two links.
                    List<int> osztalyok = g.TanuloBesorolasok.Where(x => x.OsztalyId > 0 && tanulok.Contains(x.Oktazon)).Select(x => x.OsztalyId).Distinct().ToList();
                    foreach (int osztalyId in osztalyok)
                    {
                        if (!g.CsoportOsztalyok.Any(x => x.CsoportID == csoport.HivID && x.OsztalyID == osztalyId))
                            g.AddCsoportOsztaly(new CsoportOsztaly(g.GenerateCsoportOsztalyId(), csoport.HivID, osztalyId, osztalyok.Count == 1 && !g.CsoportOsztalyok.Any(x => x.CsoportID == csoport.HivID && x.OsztalyBontott)));
                    }
                }
                return g;
            }
            catch (Exception)
            {
                return eredeti;
            }
        }

        /// <summary>
        /// For each class not yet in a set, the split groups of the class that share no student
        /// are put into one parallel set, when there are at least two of them.
        /// </summary>
        public void DisztinktCsoportGenerate()
        {
            // The classes are chosen once, before any set is added, so sets created during the
            // loop do not change which classes are visited.
            foreach (Osztaly osztaly in Osztalyok.Where(x => !DisztinktCsoportOsztalyok.Any(y => y.OsztalyID == x.HivID)).ToList())
            {
                List<Csoport> tagok = new List<Csoport>();
                List<string> tanulok = new List<string>();
                // The candidates are groups in no set that split this class. Ordering by name
                // makes the greedy choice repeatable. Example: A {s1, s2}, B {s2, s3} and C {s3}
                // take A and C, and reject B because of s2.
                foreach (Csoport csoport in Csoportok.Where(x => x.DisztinktCsopID == 0 && CsoportOsztalyok.Any(y => y.CsoportID == x.HivID && y.OsztalyID == osztaly.HivID && y.OsztalyBontott)).OrderBy(x => x.Nev))
                {
                    List<string> sajat = TanuloBesorolasok.Where(x => x.CsoportId == csoport.HivID).Select(x => x.Oktazon).ToList();
                    // A group without students never becomes a member.
                    if (sajat.Count > 0 && !sajat.Intersect(tanulok).Any())
                    {
                        tagok.Add(csoport);
                        tanulok.AddRange(sajat);
                    }
                }
                if (tagok.Count < 2)
                    continue;
                string nev = osztaly.Nev + " csoportbontás";
                string name = nev;
                // On a name clash, " (1)", " (2)" and so on are appended until the name is unused.
                for (int i = 1; DisztinktCsoportok.Any(x => x.DisztinktCsopNev == name); i++)
                    name = nev + " (" + i.ToString() + ")";
                // The same id goes into the new set, into every member's DisztinktCsopID and into
                // the class link.
                int id = GenerateDisztinktCsoportId();
                AddDisztinktCsoport(new DisztinktCsoport(id, true, name));
                foreach (Csoport csoport in tagok)
                    csoport.DisztinktCsopID = id;
                AddDisztinktCsoportOsztaly(new DisztinktCsoportOsztaly(GenerateDisztinktCsoportOsztalyId(), id, osztaly.HivID));
            }
        }

        //============ MEGJELENITES==============

        /// <summary>
        /// The lesson as "teacher / class or group / subject". With a slot given, the room of that
        /// slot and its week rotation follow; the entity a timetable of type tipus is about is left
        /// out. A cell of several lessons gets the short one-line form.
        /// </summary>
        public string TanoraNeve(int tanoraHivId, int nap = 0, int ora = 0, int hetirend = 0, OrarendTipusEnum tipus = OrarendTipusEnum.Tanora, bool egyedul = true)
        {
            // An unknown lesson id yields an empty string.
            Tanora tanora = Tanorak.FirstOrDefault(x => x.HivID == tanoraHivId);
            if (tanora == null)
                return "";
            List<string> reszek = new List<string>();
            // The entity whose timetable is shown is left out, for example the teacher in a
            // teacher's timetable. The subject is always included.
            if (tipus != OrarendTipusEnum.Pedagogus)
                reszek.Add(Pedagogusok.Where(x => x.HivID == tanora.HivPedagogusID).Select(x => x.Nev).FirstOrDefault());
            if (tanora.HivCsoportID == 0 && tipus != OrarendTipusEnum.Osztaly)
                reszek.Add(Osztalyok.Where(x => x.HivID == tanora.HivOsztalyID).Select(x => x.Nev).FirstOrDefault());
            else if (tanora.HivCsoportID != 0 && tipus != OrarendTipusEnum.Csoport)
                reszek.Add(Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Select(x => x.Nev).FirstOrDefault());
            reszek.Add(Tantargyak.Where(x => x.HivID == tanora.HivTantargyID).Select(x => x.Nev).FirstOrDefault());
            if (nap > 0 && tipus != OrarendTipusEnum.Terem)
            {
                // A room is looked up only when a slot is given, and not in a room's own
                // timetable. A missing table or slot simply adds no room.
                OrarendiTabla tabla = OrarendiTablak.FirstOrDefault(x => Tablaja(x, (int)OrarendTipusEnum.Tanora, tanora.HivID));
                OraHely orahely = tabla?.OraHelyek.FirstOrDefault(x => x.Nap == nap && x.Ora == ora && x.Hetirend == hetirend);
                if (orahely != null && orahely.HivTeremID > 0)
                    reszek.Add(Termek.Where(x => x.HivID == orahely.HivTeremID).Select(x => x.Nev).FirstOrDefault());
            }
            if (hetirend != 0)
                reszek.Add(Hetirendek.Where(x => x.Szam == hetirend).Select(x => x.Nev).FirstOrDefault());
            // Parts whose entity is missing come back null and are dropped. A lone lesson shown in
            // a slot is split over lines, for example teacher, class, subject and room on four
            // lines.
            return string.Join(egyedul && nap > 0 ? "\n" : " / ", reszek.Where(x => !string.IsNullOrEmpty(x)));
        }

        //============ ELLENORZESEK==============

        /// <summary>
        /// The usable week-0 slots of the entity's one table, or -1 when it has no table or more
        /// than one.
        /// </summary>
        private int SzabadHelyek(int tipus, int id)
        {
            // Through Tablaja, a lesson with both a lesson table and a placed-lesson table has two
            // tables here and gets -1.
            List<OrarendiTabla> tablak = OrarendiTablak.Where(x => Tablaja(x, tipus, id)).ToList();
            if (tablak.Count != 1)
                return -1;
            // Only week-0 slots count, and impossible or permanently empty slots are excluded.
            // Example: 40 week-0 slots with 5 impossible give 35.
            return tablak[0].OraHelyek.Count(x => x.Hetirend == 0 && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra);
        }

        /// <summary>
        /// The table and hour checks shared by classes, groups and teachers.
        /// </summary>
        private List<string> OraszamHibak(int tipus, IEnumerable<Tuple<int, string>> entitasok, Func<int, double> oraszam)
        {
            List<string> hibak = new List<string>();
            foreach (var entitas in entitasok)
            {
                // A table problem is reported instead of the hour check. Otherwise the hours come
                // from the caller's delegate. For example, 35.5 hours against 35 slots is
                // reported, because fractional hours are compared as they are.
                int helyek = SzabadHelyek(tipus, entitas.Item1);
                if (helyek < 0)
                    hibak.Add(entitas.Item2 + ": nincs pontosan egy órarendi táblája");
                else if (oraszam(entitas.Item1) > helyek)
                    hibak.Add(entitas.Item2 + ": " + oraszam(entitas.Item1).ToString() + " óra, de csak " + helyek.ToString() + " szabad órahely");
            }
            return hibak;
        }

        public List<string> GetOsztalyErrors()
        {
            // The sum covers every whole-class lesson, active or not, and no group lessons.
            return OraszamHibak((int)OrarendTipusEnum.Osztaly, Osztalyok.Select(x => Tuple.Create(x.HivID, x.Nev)),
                id => Tanorak.Where(x => x.HivOsztalyID == id && x.HivCsoportID == 0).Sum(x => x.Oraszam));
        }

        public List<string> GetOsztalyWarnings()
        {
            List<string> figyelmeztetesek = new List<string>();
            foreach (Osztaly osztaly in Osztalyok)
            {
                // Here the class's table is found by exact type, and the first match is used.
                OrarendiTabla tabla = OrarendiTablak.FirstOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly && x.HivEntitasID == osztaly.HivID);
                int kotelezo = tabla == null ? 0 : tabla.OraHelyek.Count(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra);
                // The default model is rebuilt for each class. Example: a table with 25 mandatory
                // week-0 slots against a default of 23 gives a warning.
                if (kotelezo > DefaultOrahelyModelForOsztaly(this, osztaly.HivID).Count(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra))
                    figyelmeztetesek.Add(osztaly.Nev + ": több kötelező órahelye van (" + kotelezo.ToString() + "), mint órája");
            }
            return figyelmeztetesek;
        }

        public List<string> GetCsoportErrors()
        {
            return OraszamHibak((int)OrarendTipusEnum.Csoport, Csoportok.Select(x => Tuple.Create(x.HivID, x.Nev)),
                id => Tanorak.Where(x => x.HivCsoportID == id).Sum(x => x.Oraszam));
        }

        public List<string> GetCsoportWarnings()
        {
            List<string> figyelmeztetesek = new List<string>();
            // A group with no class link is accepted when its set is linked to a class.
            foreach (Csoport csoport in Csoportok.Where(x => !CsoportOsztalyok.Any(y => y.CsoportID == x.HivID) &&
                !(x.DisztinktCsopID > 0 && DisztinktCsoportOsztalyok.Any(y => y.DisztinktCsopID == x.DisztinktCsopID))))
                figyelmeztetesek.Add(csoport.Nev + ": nem tartozik osztályhoz");
            // Members and class links are counted together. A set with one member and no class
            // link totals 1 and is warned about.
            foreach (DisztinktCsoport disztinkt in DisztinktCsoportok.Where(x => Csoportok.Count(y => y.DisztinktCsopID == x.HivID) + DisztinktCsoportOsztalyok.Count(y => y.DisztinktCsopID == x.HivID) < 2))
                figyelmeztetesek.Add(disztinkt.DisztinktCsopNev + ": a csoportkapcsolat hiányos");
            return figyelmeztetesek;
        }

        public List<string> GetPedagogusErrors()
        {
            return OraszamHibak((int)OrarendTipusEnum.Pedagogus, Pedagogusok.Select(x => Tuple.Create(x.HivID, x.Nev)),
                id => Tanorak.Where(x => x.HivPedagogusID == id).Sum(x => x.Oraszam));
        }

        public List<string> GetPedagogusWarnings()
        {
            // Teachers with no lesson at all, active or not, are listed.
            return Pedagogusok.Where(x => !Tanorak.Any(y => y.HivPedagogusID == x.HivID)).Select(x => x.Nev + ": nincs tanórája").ToList();
        }

        public List<string> GetTeremErrors()
        {
            // A room with no table or with several tables gets this error. Because -1 is not 0, it
            // gets no warning below.
            return Termek.Where(x => SzabadHelyek((int)OrarendTipusEnum.Terem, x.HivID) < 0).Select(x => x.Nev + ": nincs pontosan egy órarendi táblája").ToList();
        }

        public List<string> GetTeremWarnings()
        {
            return Termek.Where(x => SzabadHelyek((int)OrarendTipusEnum.Terem, x.HivID) == 0).Select(x => x.Nev + ": nincs szabad órahelye").ToList();
        }

        public List<string> GetTanoraErrors()
        {
            List<string> hibak = new List<string>();
            foreach (Tanora tanora in Tanorak)
            {
                string nev = TanoraNeve(tanora.HivID);
                // Each lesson's teacher, subject, and its class (for a whole-class lesson) or its
                // group (otherwise) are looked up by id in the current lists, and any that is not
                // found triggers the message.
                if (!Pedagogusok.Any(x => x.HivID == tanora.HivPedagogusID) || !Tantargyak.Any(x => x.HivID == tanora.HivTantargyID) ||
                    (tanora.HivCsoportID == 0 ? !Osztalyok.Any(x => x.HivID == tanora.HivOsztalyID) : !Csoportok.Any(x => x.HivID == tanora.HivCsoportID)))
                    hibak.Add(nev + ": pedagógusa, tantárgya, osztálya vagy csoportja nem aktív");
                int helyek = SzabadHelyek((int)OrarendTipusEnum.Tanora, tanora.HivID);
                if (helyek < 0)
                    hibak.Add(nev + ": nincs pontosan egy órarendi táblája");
                else if (tanora.Oraszam > helyek)
                    hibak.Add(nev + ": " + tanora.Oraszam.ToString() + " óra, de csak " + helyek.ToString() + " szabad órahely");
                if (tanora.HivTeremIDs == null || tanora.HivTeremIDs.Count == 0)
                    hibak.Add(nev + ": nincs hozzá terem");
                // Each double lesson takes two hours. Example: Oraszam 3 with 2 double lessons
                // needs 4 hours, so it is reported.
                if (2 * tanora.DuplaOraszam > tanora.Oraszam)
                    hibak.Add(nev + ": több dupla óra, mint amennyi az óraszámból kitelik");
            }
            return hibak;
        }

        public List<string> GetTanoraWarnings()
        {
            // With n rotations, a lesson can take whole hours and n-ths of an hour.
            int hetirendek = Hetirendek.Count() - 1;
            // The 0.05 tolerance absorbs floating-point error, such as 1.3333 × 3. Examples: 1.5
            // with two rotations gives 3, which passes. 1.25 with two rotations gives 2.5 and is
            // warned. With fewer than two rotations, every fractional value is warned.
            return Tanorak.Where(x => x.Oraszam % 1 != 0 && (hetirendek < 2 || Math.Abs(x.Oraszam * hetirendek - Math.Round(x.Oraszam * hetirendek)) > 0.05))
                .Select(x => TanoraNeve(x.HivID) + ": az óraszám (" + x.Oraszam.ToString() + ") a hetirendekkel nem osztható ki, lefelé kerekítődik").ToList();
        }
    }
}
