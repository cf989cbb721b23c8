/*
 * Splits lessons whose two groups clash on a teacher, tests whether lesson hours or mandatory
 * class slots remain, picks a room for a time slot by status preference, and builds each lesson's
 * list of candidate rooms. The splitting pass keeps taking the first lesson that still has hours
 * and gets pairs from AdatokUtkozoDisztinktCsoportokhoz and UtkozoGeneralasKetCsoportra. For each
 * pair it clones a new distinct group, two groups, two lessons and their timetable grids, and
 * moves one hour out of each original lesson. Room generation works on a copy made by new
 * Generator(G). Headcounts are filled first, because every room filter compares room capacity with
 * Tanora.Letszam. Rooms are then gathered either from the subject distribution or from the
 * institution's four priority criteria, followed by the remaining rooms.
 */
using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OrarendGenerator.Classes
{
    public partial class OrarendGeneratorHelper : IDisposable
    {

        #region Disztinkt tanár issue

        /// <summary>
        /// Mutates and returns the same Model. Candidates are lessons with hours left whose group
        /// passes NemDisztinkTanarDisztinktCsoport.
        /// </summary>
        public Generator UtkozoTanarDisztinktCsoportokSzetszedes(Generator Model)
        {
            List<Tanora> tanoras =
                Model.Tanorak
                .Where(x => x.Oraszam > 0)
                .Where(x => NemDisztinkTanarDisztinktCsoport(Model, x.HivCsoportID)).ToList();
            // The loop ends when every split-eligible lesson has reached zero hours or could not
            // be split. Each pass splits pairs only when the lesson has exactly two groups; a
            // lesson with any other group count, or with no pair formed, is left as it is.
            List<int> nemSzetszedheto = new List<int>();
            while (tanoras.Sum(x => x.Oraszam) > 0)
            {
                // First cannot fail here: every element of tanoras has Oraszam above 0, so a
                // positive sum means the list is not empty.
                var tanora = tanoras.First(x => x.Oraszam > 0);
                // Collects the groups and lessons tied to this lesson; only the case of exactly
                // two groups is handled below.
                var UtkozoAdatok = AdatokUtkozoDisztinktCsoportokhoz(Model, tanora);
                //most megvan a tanóra és a hozzá kapcsolódó csoportok, hogy lehetséges-e az összerakás
                List<Tuple<PrioTanora, PrioTanora>> DisztinktCsoportok1 = null;

                if (UtkozoAdatok.Csoportok.Count() == 2) //pontosan 2 csoport tartozik a tanórához
                {
                    // Each tuple pairs two lessons that are moved together into a fresh distinct
                    // group, which is built below.
                    DisztinktCsoportok1 = UtkozoGeneralasKetCsoportra(UtkozoAdatok);

                    foreach (var DisztinktCsoportPar in DisztinktCsoportok1)
                    {
                        // The tuples hold PrioTanora wrappers, so the live Tanora and Csoport
                        // objects are fetched from Model by ID; this way the decrements below
                        // change the model itself. Single throws if an ID is missing or
                        // duplicated.
                        Tanora _tanora1 = Model.Tanorak.Single(x => x.HivID == DisztinktCsoportPar.Item1.Tanora.HivID);
                        Tanora _tanora2 = Model.Tanorak.Single(x => x.HivID == DisztinktCsoportPar.Item2.Tanora.HivID);
                        Csoport csoport1 = Model.Csoportok.Single(x => x.HivID == _tanora1.HivCsoportID);
                        Csoport csoport2 = Model.Csoportok.Single(x => x.HivID == _tanora2.HivCsoportID);

                        #region csere generálása

                        // One new distinct group is made per pair, and it is registered before the
                        // new groups refer to its HivID.
                        DisztinktCsoport UjDisztinktCsoport = new DisztinktCsoport(Model.GenerateDisztinktCsoportId(), true, "");

                        Model.AddDisztinktCsoport(UjDisztinktCsoport);

                        #region DisztinktCsoportOsztaly

                        // Class links are copied only from the first group's distinct group, so
                        // the new distinct group lists csoport1's classes.
                        foreach (var DCO in Model.DisztinktCsoportOsztalyok.Where(x => x.DisztinktCsopID == csoport1.DisztinktCsopID))
                        {
                            Model.AddDisztinktCsoportOsztaly(
                                new DisztinktCsoportOsztaly(Model.GenerateDisztinktCsoportOsztalyId(), UjDisztinktCsoport.HivID, DCO.OsztalyID)
                                );
                        }

                        #endregion DisztinktCsoportOsztaly

                        #region csoportok létrehozása

                        // The copies keep the name, headcount and year of the originals but belong
                        // to the new distinct group; the 0 and true arguments are literals, not
                        // values taken from the originals.
                        Csoport csoport_1 = new Csoport(Model.GenerateCsoportId(), true, UjDisztinktCsoport.HivID, 0, csoport1.Nev, csoport1.Letszam, csoport1.Evfolyam);
                        Model.AddCsoport(csoport_1);

                        Csoport csoport_2 = new Csoport(Model.GenerateCsoportId(), true, UjDisztinktCsoport.HivID, 0, csoport2.Nev, csoport2.Letszam, csoport2.Evfolyam);
                        Model.AddCsoport(csoport_2);

                        // Each original group's class memberships, including the OsztalyBontott
                        // flag, are duplicated onto its copy.
                        foreach (var CO in Model.CsoportOsztalyok.Where(x => x.CsoportID == csoport1.HivID))
                        {
                            Model.AddCsoportOsztaly(
                                new CsoportOsztaly(Model.GenerateCsoportOsztalyId(), csoport_1.HivID, CO.OsztalyID, CO.OsztalyBontott)
                                );
                        }
                        foreach (var CO in Model.CsoportOsztalyok.Where(x => x.CsoportID == csoport2.HivID))
                        {
                            Model.AddCsoportOsztaly(
                                new CsoportOsztaly(Model.GenerateCsoportOsztalyId(), csoport_2.HivID, CO.OsztalyID, CO.OsztalyBontott)
                                );
                        }

                        #endregion csoportok létrehozása

                        #region borítók létrehozása

                        // The new lesson keeps the original's teacher, subject, class, rooms and
                        // placement settings and gets the copied group. The original lesson ID and
                        // original group ID are passed as its last two arguments; 1, 0 and true
                        // are literals.
                        Tanora tanora1 = new Tanora(
                            Model.GenerateTanoraId(),
                            _tanora1.HivPedagogusID,
                            _tanora1.HivTantargyID,
                            _tanora1.HivOsztalyID,
                            csoport_1.HivID,
                            _tanora1.HivTeremIDs,
                            1,
                            _tanora1.ElhelyezesDupla,
                            _tanora1.ElhelyezesKozel,
                            _tanora1.ElhelyezesTavol,
                            0,
                            _tanora1.LehetAznap,
                            true,
                            _tanora1.HivID,
                            csoport1.HivID
                            );
                        Model.AddTanora(tanora1);

                        Tanora tanora2 = new Tanora(
                            Model.GenerateTanoraId(),
                            _tanora2.HivPedagogusID,
                            _tanora2.HivTantargyID,
                            _tanora2.HivOsztalyID,
                            csoport_2.HivID,
                            _tanora2.HivTeremIDs,
                            1,
                            _tanora2.ElhelyezesDupla,
                            _tanora2.ElhelyezesKozel,
                            _tanora2.ElhelyezesTavol,
                            0,
                            _tanora2.LehetAznap,
                            true,
                            _tanora2.HivID,
                            csoport2.HivID
                            );
                        Model.AddTanora(tanora2);

                        // The grid is copied from the original lesson's own table (unplaced or placed)
                        // and re-keyed to the new lesson. Single throws if there is none or
                        // more than one.
                        OrarendiTabla OrarendiTabla1 = new OrarendiTabla(Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora || x.EntitasTipus == (int)OrarendTipusEnum.Ures).Where(x => x.HivEntitasID == _tanora1.HivID).Single());
                        OrarendiTabla1.HivEntitasID = tanora1.HivID;
                        Model.AddOrarendiTabla(OrarendiTabla1);

                        OrarendiTabla OrarendiTabla2 = new OrarendiTabla(Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora || x.EntitasTipus == (int)OrarendTipusEnum.Ures).Where(x => x.HivEntitasID == _tanora2.HivID).Single());
                        OrarendiTabla2.HivEntitasID = tanora2.HivID;
                        Model.AddOrarendiTabla(OrarendiTabla2);

                        // Group grids are cloned the same way from the original group's
                        // Csoport-type table; Single throws if that table is absent or duplicated.
                        OrarendiTabla CsOrarendiTabla1 = new OrarendiTabla(Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Csoport).Where(x => x.HivEntitasID == csoport1.HivID).Single());
                        CsOrarendiTabla1.HivEntitasID = csoport_1.HivID;
                        Model.AddOrarendiTabla(CsOrarendiTabla1);

                        OrarendiTabla CsOrarendiTabla2 = new OrarendiTabla(Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Csoport).Where(x => x.HivEntitasID == csoport2.HivID).Single());
                        CsOrarendiTabla2.HivEntitasID = csoport_2.HivID;
                        Model.AddOrarendiTabla(CsOrarendiTabla2);

                        // Each pair moves one hour out of both originals. Example: originals with
                        // 3 and 2 hours become 2 and 1, and a lesson that reaches 0 drops out when
                        // the list is rebuilt.
                        _tanora1.Oraszam--;
                        _tanora2.Oraszam--;

                        #endregion borítók létrehozása

                        #endregion csere generálása
                    }
                }
                // A lesson that yields no pair, including one with any group count other than two,
                // is recorded so the rebuild leaves it out; otherwise it would be picked again
                // with nothing changed. A lesson that did yield pairs is not recorded and can be
                // picked again while it has hours.
                if (DisztinktCsoportok1 == null || DisztinktCsoportok1.Count == 0)
                    nemSzetszedheto.Add(tanora.HivID);

                // The candidates are rebuilt from the whole model, so the new one-hour lessons
                // added above also qualify if their group passes the filter.
                tanoras = new List<Tanora>();
                foreach (var t in Model.Tanorak.Where(x => x.Oraszam > 0 && !nemSzetszedheto.Contains(x.HivID)))
                {
                    if (NemDisztinkTanarDisztinktCsoport(Model, t.HivCsoportID)) tanoras.Add(t);
                }
            }
            // The returned Generator is the same instance as Model.
            Generator TanarUtkozesRendezett = Model;
            return TanarUtkozesRendezett;
        }

        #endregion Disztinkt tanár issue

        #region Terem issue

        /// <summary>
        /// True when no active lesson has hours left. Inactive lessons are ignored whatever their
        /// Oraszam, and an empty lesson list gives true.
        /// </summary>
        private bool MindenTanoraNulla(Generator Model)
        {
            if (Model.Tanorak.Where(x => x.Aktiv).Where(tanora => tanora.Oraszam > 0).Count() > 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Looks only at class grids whose class exists and is active, and only at slots with
        /// Hetirend 0. Returns false at the first grid holding a KotelezoOra slot, otherwise true,
        /// which includes the case where no class grid matches.
        /// </summary>
        private bool NincsKotelezoOrahely(Generator Model)
        {
            foreach (OrarendiTabla azt in Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly).Where(x => Model.Osztalyok.Where(y => y.Aktiv && y.HivID == x.HivEntitasID).Any()))
            {
                if (azt.OraHelyek.Where(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).Count() > 0) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a room from the lesson's list for the given slot, or 0 when none fits. A list
        /// with a single room returns that room without checking its grid.
        /// </summary>
        private int TeremSearch(Generator OG, Tanora tanora, int Hetirend, int Nap, int Ora)
        {
            if (tanora.HivTeremIDs.Count() == 1)
                return tanora.HivTeremIDs.First();
            // The passes check statuses in falling preference: LehetsegesOra first, then
            // KorlatozottanLehetsegesOra1 through 5. Within one pass the order of HivTeremIDs
            // decides. Example: with rooms [7, 9], where 7 is at level 2 and 9 is LehetsegesOra,
            // the result is 9.
            foreach (var teremid in tanora.HivTeremIDs)
            {
                // Each room needs exactly one Terem-type grid and exactly one slot for that
                // Hetirend, day and hour; otherwise Single throws and the exception passes to the
                // caller.
                if (
                    OG.OrarendiTablak
                    .Where(x => x.HivEntitasID == teremid)
                    .Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem).Single().OraHelyek
                    .Where(y => y.Hetirend == Hetirend && y.Nap == Nap && y.Ora == Ora)
                    .Single().OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra
                    ) return teremid;
            }
            foreach (var teremid in tanora.HivTeremIDs)
            {
                if (
                    OG.OrarendiTablak
                    .Where(x => x.HivEntitasID == teremid)
                    .Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem).Single().OraHelyek
                    .Where(y => y.Hetirend == Hetirend && y.Nap == Nap && y.Ora == Ora)
                    .Single().OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1
                    ) return teremid;
            }
            foreach (var teremid in tanora.HivTeremIDs)
            {
                if (
                    OG.OrarendiTablak
                    .Where(x => x.HivEntitasID == teremid)
                    .Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem).Single().OraHelyek
                    .Where(y => y.Hetirend == Hetirend && y.Nap == Nap && y.Ora == Ora)
                    .Single().OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2
                    ) return teremid;
            }
            foreach (var teremid in tanora.HivTeremIDs)
            {
                if (
                    OG.OrarendiTablak
                    .Where(x => x.HivEntitasID == teremid)
                    .Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem).Single().OraHelyek
                    .Where(y => y.Hetirend == Hetirend && y.Nap == Nap && y.Ora == Ora)
                    .Single().OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3
                    ) return teremid;
            }
            foreach (var teremid in tanora.HivTeremIDs)
            {
                if (
                    OG.OrarendiTablak
                    .Where(x => x.HivEntitasID == teremid)
                    .Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem).Single().OraHelyek
                    .Where(y => y.Hetirend == Hetirend && y.Nap == Nap && y.Ora == Ora)
                    .Single().OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4
                    ) return teremid;
            }
            foreach (var teremid in tanora.HivTeremIDs)
            {
                if (
                    OG.OrarendiTablak
                    .Where(x => x.HivEntitasID == teremid)
                    .Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem).Single().OraHelyek
                    .Where(y => y.Hetirend == Hetirend && y.Nap == Nap && y.Ora == Ora)
                    .Single().OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5
                    ) return teremid;
            }
            foreach (var teremid in tanora.HivTeremIDs)
            {
                Terem terem = OG.Termek.Where(x => x.HivID == teremid).Single();
                var teremstatusz = OG.OrarendiTablak
                    .Where(x => x.HivEntitasID == teremid)
                    .Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem).Single().OraHelyek
                    .Where(y => y.Hetirend == Hetirend && y.Nap == Nap && y.Ora == Ora)
                    .Single().OraHelyStatusz;
            }
            // Reached with an empty room list, or when no room's slot has any of the six statuses,
            // for example when every slot is KotelezoOra.
            return 0;
        }
        /// <summary>
        /// Accepts a room for the slot only when its status there is KotelezoOra or LehetsegesOra,
        /// so the restricted levels are rejected. A teremId of 0, which TeremSearch returns for no
        /// room, is rejected before any lookup.
        /// </summary>
        private bool TeremGood(Generator OG, int Hetirend, int Nap, int Ora, int teremId)
        {
            if (teremId == 0) return false;
            OraHely oraHely = OG.OrarendiTablak
                    .Where(x => x.HivEntitasID == teremId).Single(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem).OraHelyek
                    .Single(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == Hetirend);
            if (oraHely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra) return true;
            if (oraHely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra) return true;
            return false;
        }

        #endregion Terem issue

        #region Tanterem generálás

        /// <summary>
        /// Works on the copy OG and returns it on success. Any exception while building rooms,
        /// including a Single failure in the helpers, makes it return the G passed in instead.
        /// </summary>
        public Generator TeremGeneralas(Generator G)
        {
            Generator OG = new Generator(G);
            // Headcounts must be set before any room is chosen, because every capacity check below
            // compares against them.
            OG = GetTanoraLetszamok(OG);
            if (!OG.Intezmeny.TantargyfelosztasAutomatikus)
            {
                try
                {
                    foreach (Tanora tanora in OG.Tanorak)
                    {
                        // The list is reset so earlier room lists do not carry over; in this
                        // branch only the subject-distribution links are used.
                        tanora.HivTeremIDs = new List<int>();
                        tanora.HivTeremIDs = AddTeremByTantargyfelosztas(OG, tanora, tanora.HivTeremIDs);
                    }
                    return OG;
                }
                catch
                {
                    return G;
                }
            }
            else
            {
                try
                {
                    foreach (Tanora tanora in OG.Tanorak)
                    {
                        tanora.HivTeremIDs = new List<int>();
                        // The four priority criteria are applied in the institution's order, each
                        // appending to the same list, so a room linked by more than one criterion
                        // appears once per link.
                        tanora.HivTeremIDs = GetTeremByPrioritas(OG, tanora, tanora.HivTeremIDs, OG.Intezmeny.PrioritasElsodleges);
                        tanora.HivTeremIDs = GetTeremByPrioritas(OG, tanora, tanora.HivTeremIDs, OG.Intezmeny.PrioritasMasodlagos);
                        tanora.HivTeremIDs = GetTeremByPrioritas(OG, tanora, tanora.HivTeremIDs, OG.Intezmeny.PrioritasHarmadlagos);
                        tanora.HivTeremIDs = GetTeremByPrioritas(OG, tanora, tanora.HivTeremIDs, OG.Intezmeny.PrioritasNegyedleges);
                        // The remaining rooms are appended when no criterion found a room, or in
                        // every case when TeremGeneralasMinden is false.
                        if (tanora.HivTeremIDs.Count() == 0 || !G.Intezmeny.TeremGeneralasMinden)
                            tanora.HivTeremIDs = GetMaradekTerem(OG, tanora, tanora.HivTeremIDs);
                    }
                    return OG;
                }
                catch
                {
                    return G;
                }
            }
        }

        /// <summary>
        /// Uses the group headcount when the lesson has a group (HivCsoportID not 0), otherwise its
        /// class headcount. A missing or duplicated record makes Single throw, and the headcount
        /// falls back to 0.
        /// </summary>
        private Generator GetTanoraLetszamok(Generator OG) //egy órán résztvevő diákok létszáma
        {
            foreach (Tanora tanora in OG.Tanorak)
            {
                int letszam;
                try
                {
                    letszam = tanora.HivCsoportID != 0 ?
                        OG.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single().Letszam :
                        OG.Osztalyok.Where(x => x.HivID == tanora.HivOsztalyID).Single().Letszam;
                    tanora.Letszam = letszam;
                }
                catch
                {
                    // With a headcount of 0, every room whose capacity is 0 or more passes the
                    // capacity checks.
                    tanora.Letszam = 0;
                }
            }
            return OG;
        }

        /// <summary>
        /// Appends every room not yet listed that fits. Capacity 0 counts as unlimited; any other
        /// capacity must be at least the lesson's headcount. Example: a headcount of 28 admits
        /// rooms of 0, 28 or 30, but not 25.
        /// </summary>
        private List<int> GetMaradekTerem(Generator OG, Tanora tanora, List<int> list) //ahol nincs kialakítva 0 - unlimited
        {
            foreach (Terem terem in OG.Termek.Where(x => !list.Contains(x.HivID) && (x.Letszam == 0 || !(x.Letszam < tanora.Letszam))))
            {
                list.Add(terem.HivID);
            }
            return list;
        }

        /// <summary>
        /// Maps one priority setting to its link table; any other value leaves the list unchanged.
        /// </summary>
        private List<int> GetTeremByPrioritas(Generator OG, Tanora tanora, List<int> list, TeremPrioritasTipus tipus)
        {
            switch (tipus)
            {
                case TeremPrioritasTipus.Tantargy:
                    return AddTeremByTantargy(OG, tanora, list);
                case TeremPrioritasTipus.Pedagogus:
                    return AddTeremByPedagogus(OG, tanora, list);
                case TeremPrioritasTipus.Osztaly:
                    return AddTeremByOsztaly(OG, tanora, list);
                case TeremPrioritasTipus.Csoport:
                    return AddTeremByCsoport(OG, tanora, list);
                default:
                    return list;
            }
        }

        /// <summary>
        /// Adds rooms linked to the lesson's subject that pass the same capacity rule as
        /// GetMaradekTerem, without skipping rooms already in the list. A link to an unknown room
        /// makes Single throw.
        /// </summary>
        private List<int> AddTeremByTantargy(Generator OG, Tanora tanora, List<int> list)
        {
            foreach (TantargyTerem adat in OG.TantargyTermek.Where(x => x.TantargyID == tanora.HivTantargyID))
            {
                Terem terem = OG.Termek.Where(x => x.HivID == adat.TeremID).Single();
                if (terem.Letszam == 0 || !(terem.Letszam < tanora.Letszam))
                    list.Add(adat.TeremID);
            }
            return list;
        }
        /// <summary>
        /// Same capacity rule as the subject case, but with links chosen by the lesson's teacher.
        /// </summary>
        private List<int> AddTeremByPedagogus(Generator OG, Tanora tanora, List<int> list)
        {
            foreach (PedagogusTermek adat in OG.PedagogusTermek.Where(x => x.PedagogusID == tanora.HivPedagogusID))
            {
                Terem terem = OG.Termek.Where(x => x.HivID == adat.TeremID).Single();
                if (terem.Letszam == 0 || !(terem.Letszam < tanora.Letszam))
                    list.Add(adat.TeremID);
            }
            return list;
        }
        /// <summary>
        /// Same capacity rule, with links chosen by the lesson's class.
        /// </summary>
        private List<int> AddTeremByOsztaly(Generator OG, Tanora tanora, List<int> list)
        {
            foreach (OsztalyTerem adat in OG.OsztalyTermek.Where(x => x.OsztalyID == tanora.HivOsztalyID))
            {
                Terem terem = OG.Termek.Where(x => x.HivID == adat.TeremID).Single();
                if (terem.Letszam == 0 || !(terem.Letszam < tanora.Letszam))
                    list.Add(adat.TeremID);
            }
            return list;
        }
        /// <summary>
        /// Same capacity rule, with links chosen by the lesson's group; a lesson without a group
        /// has HivCsoportID 0 and matches only links stored with group 0.
        /// </summary>
        private List<int> AddTeremByCsoport(Generator OG, Tanora tanora, List<int> list)
        {
            foreach (CsoportTerem adat in OG.CsoportTermek.Where(x => x.CsoportID == tanora.HivCsoportID))
            {
                Terem terem = OG.Termek.Where(x => x.HivID == adat.TeremID).Single();
                if (terem.Letszam == 0 || !(terem.Letszam < tanora.Letszam))
                    list.Add(adat.TeremID);
            }
            return list;
        }
        private List<int> AddTeremByTantargyfelosztas(Generator OG, Tanora tanora, List<int> list)
        {
            // Needs exactly one distribution record matching group, class, subject and teacher.
            // None or several makes Single throw, and TeremGeneralas then returns its input.
            Tantargyfelosztas ttf = OG.Tantargyfelosztasok.Where(x => x.CsoportID == tanora.HivCsoportID && x.OsztalyID == tanora.HivOsztalyID && x.TantargyID == tanora.HivTantargyID && x.PedagogusID == tanora.HivPedagogusID).Single();
            foreach (TantargyfelosztasTermek adat in OG.TantargyfelosztasTermek.Where(x => x.TantargyfelosztasID == ttf.HivID))
            {
                Terem terem = OG.Termek.Where(x => x.HivID == adat.TeremID).Single();
                if (terem.Letszam == 0 || !(terem.Letszam < tanora.Letszam))
                    list.Add(adat.TeremID);
            }
            return list;
        }
        #endregion Tanterem generálás
    }
}
