/*
 * Moves lessons that are already placed into a target slot of a class, and builds a timetable
 * greedily in an older entry point. SwitcherForSpace finds slots that are possible for a class in
 * one generator but hold a final lesson of the class or of its groups in another.
 * IsRightPlaceToSwitch and IsAvailable then check that the teacher, subject, class, group and
 * lesson tables and a room are free at the target before the lessons are moved.
 * OrarendGeneralasOld preprocesses a copy of the input, then repeatedly recomputes priorities,
 * picks the highest-priority table with a possible slot and places its lesson where a room is
 * found. Any exception there returns the input generator with a message appended to its
 * SzabalyList.
 */
using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OrarendGenerator.Classes
{
    public partial class OrarendGeneratorHelper : IDisposable
    {
        /// <summary>
        /// Tries to fill the target slot (Nap, Ora) of class OsztalyId by moving lessons from
        /// another slot. Candidate slots come from the class tables first, and from the class's
        /// groups and distinct groups only if the class yields none. The first candidate whose
        /// lessons all pass IsRightPlaceToSwitch is moved and the search stops, so at most one
        /// source slot is emptied per call. Model is returned, reassigned by every move, while
        /// Original is only passed to the lookups and checks shown here.
        /// </summary>
        public Generator SwitcherForSpace(Generator Original, Generator Model, int OsztalyId, int Nap, int Ora)
        {
            // The class table from Model goes into OriginalOsztaly and the one from Original into
            // ModelOsztaly. Single throws unless each generator has exactly one class table (type
            // 5) with this id.
            OrarendiTabla OriginalOsztaly = Model.OrarendiTablak.Where(x => x.EntitasTipus == 5 && x.HivEntitasID == OsztalyId).Single();
            OrarendiTabla ModelOsztaly = Original.OrarendiTablak.Where(x => x.EntitasTipus == 5 && x.HivEntitasID == OsztalyId).Single();
            // The helper's first parameter gets Original's class table and its second gets
            // Model's. A slot is therefore kept when it is still possible and non-weekly in
            // Original and holds exactly one final lesson in Model.
            List<OraHely> lehetsegesek = SearchForLehetsegesFilledOut(ModelOsztaly, OriginalOsztaly);
            if (lehetsegesek.Count == 0)
            {
                List<OraHely> csoportok = new List<OraHely>();
                foreach (var csoport in Model.CsoportOsztalyok.Where(x => x.OsztalyID == OsztalyId))
                {
                    OrarendiTabla ModelCsoport = Model.OrarendiTablak.Where(x => x.EntitasTipus == 4 && x.HivEntitasID == csoport.CsoportID).Single();
                    OrarendiTabla OriginalCsoport = Original.OrarendiTablak.Where(x => x.EntitasTipus == 4 && x.HivEntitasID == csoport.CsoportID).Single();
                    // Keeps slots where the class is final-empty in Model but this group has a
                    // final lesson there, and where both the class and the group were possible in
                    // Original.
                    csoportok.AddRange(SearchForLehetsegesFilledOutCsoport(ModelOsztaly, OriginalOsztaly, OriginalCsoport, ModelCsoport));
                }
                foreach (var cs in csoportok)
                {
                    // Duplicates are dropped by day and hour; for example, two groups both
                    // reporting (2, 3) give a single OraHely(2, 3).
                    if(!lehetsegesek.Any(x => x.Nap == cs.Nap && x.Ora == cs.Ora))
                    lehetsegesek.Add(new OraHely(cs.Nap, cs.Ora));
                }
                // csoportok keeps growing across the distinct groups and is merged after each one,
                // but the duplicate check still keeps each (Nap, Ora) once. Distinct group members
                // are matched by HivID, not by CsoportID as in the loop above.
                foreach (var dcsoport in Model.DisztinktCsoportOsztalyok.Where(x => x.OsztalyID == OsztalyId))
                {
                    foreach (var csoport in Model.Csoportok.Where(x => x.DisztinktCsopID == dcsoport.DisztinktCsopID))
                    {
                        OrarendiTabla ModelCsoport = Model.OrarendiTablak.Where(x => x.EntitasTipus == 4 && x.HivEntitasID == csoport.HivID).Single();
                        OrarendiTabla OriginalCsoport = Original.OrarendiTablak.Where(x => x.EntitasTipus == 4 && x.HivEntitasID == csoport.HivID).Single();
                        csoportok.AddRange(SearchForLehetsegesFilledOutCsoport(ModelOsztaly, OriginalOsztaly, OriginalCsoport, ModelCsoport));
                    }
                    foreach (var cs in csoportok)
                    {
                        if (!lehetsegesek.Any(x => x.Nap == cs.Nap && x.Ora == cs.Ora))
                            lehetsegesek.Add(new OraHely(cs.Nap, cs.Ora));
                    }
                }
            }
            foreach (var hely in lehetsegesek)
            {
                // list is made anew for each slot, so only the lessons at that slot are moved.
                List<int> list = new List<int>();
                // Only lesson tables (types 0 and 1) with a final, non-weekly entry at this slot
                // are considered, and each one's lesson is found by the table's entity id.
                foreach (var tanora in Model.OrarendiTablak.Where(x => x.EntitasTipus == 0 || x.EntitasTipus == 1).Where(x => x.OraHelyek.Any(y => y.Nap == hely.Nap && y.Ora == hely.Ora && y.Hetirend == 0 && y.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra)))
                {
                    var tantargy = Model.Tanorak.Single(x => x.HivID == tanora.HivEntitasID);
                    // A lesson belongs here if it is of this class. A lesson with no class id
                    // above zero belongs here if its group is linked to the class directly or
                    // through the group's distinct group. Lessons of another class are skipped.
                    if (tantargy.HivOsztalyID == OsztalyId)
                    {
                        list.Add(tantargy.HivID);
                        continue;
                    }
                    else if (tantargy.HivOsztalyID > 0)
                        continue;
                    else if (Model.CsoportOsztalyok.Any(x => x.OsztalyID == OsztalyId && x.CsoportID == tantargy.HivCsoportID))
                    {
                        list.Add(tantargy.HivID);
                        continue;
                    }
                    else
                    {
                        // Single throws when a lesson with no class id has no matching group.
                        var cs = Model.Csoportok.Where(x => x.HivID == tantargy.HivCsoportID).Single();
                        if (Model.DisztinktCsoportOsztalyok.Any(x => x.DisztinktCsopID == cs.DisztinktCsopID && x.OsztalyID == OsztalyId))
                        {
                            list.Add(tantargy.HivID);
                            continue;
                        }
                        else
                            continue;
                    }
                }
                if (list.Count > 0)
                {
                    // Each lesson is checked against the target slot Nap, Ora, not against its
                    // current slot hely.
                    List<SwitcherList> switcherList = new List<SwitcherList>();
                    foreach (var cs in list)
                        switcherList.Add(new SwitcherList(Nap, Ora, cs));
                    if (IsRightPlaceToSwitch(Model, Original, switcherList ))
                    {
                        foreach (var tanoraId in list)
                        {
                            var tanora = Model.Tanorak.Single(x => x.HivID == tanoraId);
                            // Each lesson is taken out of its current slot before being inserted
                            // at the target. The room is searched again on the model after
                            // removal, with week pattern 0.
                            Model = TanoraAdatokKivetel(Model, tanora.HivID, hely.Nap, hely.Ora, 0);
                            Model = TanoraAdatokBetetel(Model, tanora.HivID, Nap, Ora, 0, TeremSearch(Model, tanora, 0, Nap, Ora));
                        }
                        // Stops after the first slot that was moved; a slot whose lessons fail the
                        // check is left as it is and the next one is tried.
                        break;
                    }
                }
            }
            return Model;
        }
        /// <summary>
        /// Returns each (Nap, Ora) that is a possible non-weekly slot in Original and has exactly
        /// one final non-weekly entry at the same slot in Model. For example, possible at (1, 4) in
        /// Original and final once at (1, 4) in Model gives OraHely(1, 4). Results follow the order
        /// of Original.OraHelyek.
        /// </summary>
        public List<OraHely> SearchForLehetsegesFilledOut (OrarendiTabla Original, OrarendiTabla Model)
        {
            List<OraHely> lehetsegesek = new List<OraHely>();
            foreach (var oh in Original.OraHelyek.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra && x.Hetirend == 0))
            {
                if (Model.OraHelyek.Where(y => y.Nap == oh.Nap && y.Ora == oh.Ora && y.Hetirend == 0 && y.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra).Count() == 1)
                {
                    lehetsegesek.Add(new OraHely(oh.Nap, oh.Ora));
                }
            }
            return lehetsegesek;
        }
        public List<OraHely> SearchForLehetsegesFilledOutCsoport(OrarendiTabla Original, OrarendiTabla Model, OrarendiTabla OriginalCsoport, OrarendiTabla ModelCsoport)
        {
            List<OraHely> lehetsegesek = new List<OraHely>();
            foreach (var oh in Original.OraHelyek.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra && x.Hetirend == 0))
            {
                // Hetirend is compared to oh.Hetirend, which the filter above fixes at 0.
                if (OriginalCsoport.OraHelyek.Any(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra && x.Hetirend == oh.Hetirend && x.Nap == oh.Nap && x.Ora == oh.Ora))
                {
                    // Both conditions need exactly one matching entry, so a slot with two entries
                    // or none is dropped.
                    if (Model.OraHelyek.Where(y => y.Nap == oh.Nap && y.Ora == oh.Ora && y.Hetirend == 0 && y.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra).Count() == 1
                        && ModelCsoport.OraHelyek.Where(y => y.Nap == oh.Nap && y.Ora == oh.Ora && y.Hetirend == 0 && y.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra).Count() == 1)
                    {
                        lehetsegesek.Add(new OraHely(oh.Nap, oh.Ora));
                    }
                }
            }
            return lehetsegesek;
        }
        /// <summary>
        /// Returns false at the first lesson that is unavailable at its entry's slot in either
        /// generator. The checked tables are its teacher (type 2), subject (3), class (5, when its
        /// id is above zero), group (4, when above zero) and its own table (0 or 1). It also
        /// returns false when no room is found in Model. An empty list returns true, and Single
        /// throws if any of these tables is missing or duplicated.
        /// </summary>
        public bool IsRightPlaceToSwitch(Generator Model, Generator Original, List<SwitcherList> list)
        {
            foreach (var adat in list)
            {
                Tanora tanora = Model.Tanorak.Where(x => x.HivID == adat.TanoraId).Single();
                if (IsAvailable(Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivPedagogusID && x.EntitasTipus == 2).Single(), adat.Nap, adat.Ora)==false)
                    return false;
                if (IsAvailable(Original.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivPedagogusID && x.EntitasTipus == 2).Single(), adat.Nap, adat.Ora) == false)
                    return false;
                if (IsAvailable(Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivTantargyID && x.EntitasTipus == 3).Single(), adat.Nap, adat.Ora) == false)
                    return false;
                if (IsAvailable(Original.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivTantargyID && x.EntitasTipus == 3).Single(), adat.Nap, adat.Ora) == false)
                    return false;
                if (tanora.HivOsztalyID > 0)
                {
                    if (IsAvailable(Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivOsztalyID && x.EntitasTipus == 5).Single(), adat.Nap, adat.Ora) == false)
                        return false;
                    if (IsAvailable(Original.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivOsztalyID && x.EntitasTipus == 5).Single(), adat.Nap, adat.Ora) == false)
                        return false;
                }
                if (tanora.HivCsoportID > 0)
                {
                    if (IsAvailable(Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivCsoportID && x.EntitasTipus == 4).Single(), adat.Nap, adat.Ora) == false)
                        return false;
                    if (IsAvailable(Original.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivCsoportID && x.EntitasTipus == 4).Single(), adat.Nap, adat.Ora) == false)
                        return false;
                }
                if (IsAvailable(Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivID && (x.EntitasTipus == 0 || x.EntitasTipus == 1)).Single(), adat.Nap, adat.Ora) == false)
                    return false;
                if (IsAvailable(Original.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivID && (x.EntitasTipus == 0 || x.EntitasTipus == 1)).Single(), adat.Nap, adat.Ora) == false)
                    return false;
                // A result of 0 means no room fits, the same meaning the placement loop in
                // OrarendGeneralasOld relies on.
                if (TeremSearch(Model, tanora, 0, adat.Nap, adat.Ora)==0)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Only the non-weekly entry counts, and Single throws unless exactly one exists for the
        /// slot. Not-possible, final and reserved slots are unavailable; any other status, such as
        /// possible or mandatory, is available.
        /// </summary>
        public bool IsAvailable(OrarendiTabla Tabla, int Nap, int Ora)
        {
            OraHely ora = Tabla.OraHelyek.Single(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == 0);
            if (ora.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                return false;
            else if (ora.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra)
                return false;
            else if (ora.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LefoglaltOra)
                return false;
            else
                return true;
        }
        public Generator OrarendGeneralasOld(Generator bemenet)
        {
            // g is built from bemenet and orig refers to the same object, so changes made through
            // g before it is reassigned are also seen through orig.
            Generator g = new Generator(bemenet);
            Generator orig = g;
            OrarendiTabla maskTabla = new OrarendiTabla();
            List<OraHely> oraHelyek = new List<OraHely>();
            int osszegzes;
            int hanyszor;
            // The mask gets one OraHely per day and hour, with hours in the outer loop and days in
            // the inner one. With hours 1 to 2 and days 1 to 5 it holds 10 entries ordered
            // (1,1),(2,1)…(5,1),(1,2)…(5,2).
            for (int i = g.Intezmeny.LegelsoOra; i <= g.Intezmeny.LegutolsoOra; i++)
            {
                for (int j = g.Intezmeny.LegelsoNap; j <= g.Intezmeny.LegutolsoNap; j++)
                {
                    oraHelyek.Add(new OraHely(j, i));
                }
            }
            maskTabla.OraHelyek = oraHelyek;
            // Preprocessing runs in this order. If any step throws, the input generator itself is
            // returned with code 10001 appended, and its SzabalyList is replaced by a new list.
            try
            {
                g = Disztinktalas(g);
                g = LefoglaltTanorakKonvertalas(g);
                g = VeglegesenUresAdatokBetoltese(g);
            }
            catch
            {
                g = bemenet;
                var listb = g.SzabalyList.ToList();
                listb.Add("A megadott adatok alapján nem lehetséges órarendet összeállítani. Hibakód: 10001");
                g.SzabalyList = listb;
                return g;
            }
            osszegzes = Convert.ToInt32(g.Tanorak.Sum(x => x.Oraszam));
            hanyszor = osszegzes;
            // The loop has no exit condition; it ends only when Kesz is set and break runs, or
            // when a catch returns the input generator.
            for (int c = 0; ; c++)
            {
                try
                {
                    osszegzes = Convert.ToInt32(g.Tanorak.Sum(x => x.Oraszam));
                    // When MindenTanoraNulla holds but NincsKotelezoOrahely does not, each table
                    // still holding a mandatory slot raises the extra priority of its counterpart
                    // in orig by one. g then restarts from orig, so the next round is prioritized
                    // differently.
                    if (MindenTanoraNulla(g))
                    {
                        if (NincsKotelezoOrahely(g))
                        {
                            g.Kesz = true;
                            break;
                        }
                        foreach (var xtabla in g.OrarendiTablak.Where(x => x.OraHelyek.Where(y => y.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).Count() > 0))
                        {
                            if (xtabla.OraHelyek.Where(y => y.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).Count() > 0)
                            {
                                // FirstOrDefault yields null when orig has no table of the same
                                // type and id; the next line then throws and the catch returns
                                // code 10101.
                                var masolat = orig.OrarendiTablak.Where(x => x.EntitasTipus == xtabla.EntitasTipus && x.HivEntitasID == xtabla.HivEntitasID).FirstOrDefault();
                                var a = masolat.ExtraPrioritas;
                                masolat.ExtraPrioritas = a + 1;
                            }
                        }
                        g = orig;
                    }
                    // Slots and priorities are recomputed every round before a table is chosen,
                    // and the mask's priorities are refreshed from the new g.
                    g = TanoraOrahelyFrissites(g);
                    g = PrioritasSzamolo(g);
                    maskTabla = TablaPrioritasSzamolo(maskTabla, g);
                }
                catch
                {
                    g = bemenet;
                    var list = g.SzabalyList.ToList();
                    list.Add("A megadott adatok alapján nem lehetséges órarendet összeállítani. Hibakód: 10101");
                    g.SzabalyList = list;
                    return g;
                }
                OrarendiTabla tabla = new OrarendiTabla();
                Tanora tanora = new Tanora();
                try
                {
                    // Picks the table with the highest Prioritas among those with a possible
                    // non-weekly slot. If none exists, tabla is null and the lesson lookup throws,
                    // ending the run with the uncoded message. The lesson is matched on the
                    // table's entity id alone.
                    tabla = g.OrarendiTablak.Where(x => x.OraHelyek.Any(y => y.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra && y.Hetirend==0)).OrderByDescending(x => x.Prioritas).FirstOrDefault();
                    tanora = g.Tanorak.Where(x => x.HivID == tabla.HivEntitasID).Single();
                }
                catch
                {
                    g = bemenet;
                    var list = g.SzabalyList.ToList();
                    list.Add("A megadott adatok alapján nem lehetséges órarendet összeállítani.");
                    g.SzabalyList = list;
                    return g;
                }
                try
                {
                    if (tanora.Oraszam > 1 && tanora.ElhelyezesDupla)
                    {

                    }
                    else
                    {
                        // GetNapOraHetirendEgy proposes a day, hour and week pattern. It gets null
                        // first and then the list of all tuples tried so far, and proposals
                        // continue until TeremSearch returns a room other than 0.
                        List<Tuple<int, int, int>> tuples = new List<Tuple<int, int, int>>() { GetNapOraHetirendEgy(g, tanora, maskTabla, null) };
                        int nap = tuples.Last().Item1;
                        int ora = tuples.Last().Item2;
                        int hetirend = tuples.Last().Item3;
                        int terem = TeremSearch(g, tanora, hetirend, nap, ora);
                        while (terem == 0)
                        {
                            tuples.Add(GetNapOraHetirendEgy(g, tanora, maskTabla, tuples));
                            nap = tuples.Last().Item1;
                            ora = tuples.Last().Item2;
                            hetirend = tuples.Last().Item3;
                            terem = TeremSearch(g, tanora, hetirend, nap, ora);
                        }
                        // After placement, a line describing the lesson, its slot and its room is
                        // appended to SzabalyList.
                        g = TanoraAdatokBetetel(g, tanora.HivID, nap, ora, hetirend, terem);
                        var list = g.SzabalyList.ToList();
                        list.Add("Tanora: " + tanora.HivID + " / Osztaly: " + tanora.HivOsztalyID + " / Csoport: " + tanora.HivCsoportID + " / Tantargy: " + tanora.HivTantargyID + " / Nap: " + nap + " / Ora:" + ora + " / Hetirend: " + hetirend + " / TeremId: " + terem);
                        g.SzabalyList = list;
                        // Applies to a group lesson whose group has a distinct group id above
                        // zero. Every lesson of the other groups in that distinct group with the
                        // same subject and teacher is placed at the same day, hour and week
                        // pattern.
                        if (tanora.HivCsoportID > 0)
                        {
                            var aktcsoport = g.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();
                            if (aktcsoport.DisztinktCsopID > 0)
                            {
                                foreach (Csoport dcsoportelem in g.Csoportok.Where(x => x.DisztinktCsopID == aktcsoport.DisztinktCsopID && x.HivID != aktcsoport.HivID))
                                {
                                    foreach (var tan2ora in g.Tanorak.Where(x => x.HivCsoportID == dcsoportelem.HivID && x.HivTantargyID == tanora.HivTantargyID && x.HivPedagogusID == tanora.HivPedagogusID))
                                    {
                                        // The room is searched for each sibling lesson.
                                        terem = TeremSearch(g, tan2ora, hetirend, nap, ora);
                                        g = TanoraAdatokBetetel(g, tan2ora.HivID, nap, ora, hetirend, terem);
                                        list = g.SzabalyList.ToList();
                                        list.Add(tan2ora.HivID + " / " + nap + " / " + ora + " / " + hetirend + " / " + terem );
                                        g.SzabalyList = list;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception during placement, including one from the sibling placements,
                    // returns the input with code 10103.
                    g = bemenet;
                    var list = g.SzabalyList.ToList();
                    list.Add("A megadott adatok alapján nem lehetséges órarendet összeállítani. Hibakód: 10103");
                    g.SzabalyList = list;
                    return g;
                }
            }
            return g;
        }
    }
}
