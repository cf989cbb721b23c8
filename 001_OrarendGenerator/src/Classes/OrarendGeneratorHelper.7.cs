/*
 * Works out the scheduling order and the slot constraints for a timetable generator. Every method
 * takes the shared Generator model, changes its lessons (Tanorak) and timetable tables
 * (OrarendiTablak) in place, and returns the same model. PrioritasSzamolo gives each lesson table
 * a Prioritas score from how many mandatory, possible and restricted slots it has. It also reads
 * the TobbOsztaly flag set by TanorakTobbOsztalyBeallitasa and the ExtraPrioritas that
 * LefoglaltTanorakKonvertalas adjusts. LefoglaltTanorakKonvertalas places pre-booked lessons and
 * fills the same time slot with parallel lessons from the rest of the distinct group, re-running
 * TanoraOrahelyFrissites and PrioritasSzamolo before each pick.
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
        /// Elkészíti az órarend prioritás sorrendjét.
        /// </summary>
        private Generator PrioritasSzamolo(Generator Model)
        {
            // Computed as the span between the last and first lesson hour of the institution, for
            // example 8 - 1 = 7. It is used only in the lowest priority tiers.
            Int32 napok_szama = Model.Intezmeny.LegutolsoOra - Model.Intezmeny.LegelsoOra;
            // Only lesson-type tables get a score; group, teacher and other tables keep their
            // Prioritas.
            foreach (OrarendiTabla tabla in Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora))
            {
                // Single throws unless exactly one lesson has this table's entity id.
                Tanora aktualistanora = Model.Tanorak.Where(x => x.HivID == tabla.HivEntitasID).Single();
                // Lessons with zero hours are skipped and keep whatever Prioritas they already
                // had.
                if (aktualistanora.Oraszam > 0.0)
                {
                    Int32 prioritas = 0;
                    // All slot counts below look only at week pattern 0. sokihelyek is the number
                    // of mandatory slots.
                    Int32 sokihelyek = tabla.OraHelyek.Where(x => x.Hetirend == 0).Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).Count();
                    Int32 maradek1 = tabla.OraHelyek.Where(x => x.Hetirend == 0).Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra).Count();
                    // The negated chain of inequalities is true when the status is any of
                    // KorlatozottanLehetsegesOra1 to 5, so maradek2 counts the restricted slots.
                    Int32 maradek2 = tabla.OraHelyek.Where(x => x.Hetirend == 0).Where(x => !(x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1 &&
                                                                                            x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2 &&
                                                                                            x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3 &&
                                                                                            x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4) ||
                                                                                            x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5).Count();
                    // Counts the days that have at least one mandatory slot, not the mandatory
                    // slots themselves.
                    Int32 kezdosokihelyek = 0;
                    for (Int32 i = Model.Intezmeny.LegelsoNap; i <= Model.Intezmeny.LegutolsoNap; i++)
                        if (tabla.OraHelyek.Where(x => x.Hetirend == 0 && x.Nap == i).Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).Count() > 0)
                            kezdosokihelyek++;
                    // Counts the days that have at least one mandatory or possible slot.
                    Int32 kezdomaradek1 = 0;
                    for (Int32 i = Model.Intezmeny.LegelsoNap; i <= Model.Intezmeny.LegutolsoNap; i++)
                        if (tabla.OraHelyek.Where(x => x.Hetirend == 0 && x.Nap == i).Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra || x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra).Count() > 0)
                            kezdomaradek1++;
                    // Single (non-double) lessons needed. Convert.ToInt32 rounds a double to the
                    // nearest integer with ties to even, so Oraszam 4 with DuplaOraszam 1 gives 3,
                    // and 2.5 would give 2.
                    Int32 egeszkezdosokihelyek = Convert.ToInt32(aktualistanora.Oraszam - aktualistanora.DuplaOraszam);
                    // Nested capacities: kotelezomaradek is mandatory plus possible slots, and
                    // lehetomaradek also adds the restricted ones.
                    Int32 kotelezomaradek = sokihelyek + maradek1;
                    Int32 lehetomaradek = kotelezomaradek + maradek2;
                    // Only the first matching tier applies, and if none matches the base stays 0.
                    // Example with sokihelyek 2, maradek1 3 and maradek2 1 (so 5 and 6): Oraszam 7
                    // gives 1000000, 6 gives 500000, 5.5 gives 200000, and 5 gives 120000.
                    if (aktualistanora.Oraszam > lehetomaradek) //ha óraszám nagyobb mint a maradék lehetséges helyek, akkor legyen a minimum
                        prioritas = 1000000;
                    else if ((egeszkezdosokihelyek > kezdomaradek1) && (!aktualistanora.LehetAznap)) //ha egésznapos és egész napról beszélünk és nem lehet aznap
                        prioritas = 1000000;
                    else if (aktualistanora.Oraszam == lehetomaradek && aktualistanora.Oraszam > kotelezomaradek) //ha az óraszám pontosan kiadja a lehetséges helyeket, de magasabb mint a kötelező, akkor legyen majdnem maximum
                        prioritas = 500000;
                    else if (aktualistanora.Oraszam > kotelezomaradek && aktualistanora.Oraszam < lehetomaradek) //ha az óraszám közbül van akkor legyen magas
                        prioritas = 200000;
                    else if (aktualistanora.Oraszam == sokihelyek && aktualistanora.Oraszam < kotelezomaradek) //ha az óraszám pontosan adik a kötelező helyeket, akkor legyen jelesen magas
                        prioritas = 150000;
                    else if (aktualistanora.Oraszam == kotelezomaradek) //ha az órayszám pontosan kiadja a kötelező helyeket, akkor egy picit alacsonyabb prioritást kapjon
                        prioritas = 120000;
                    else if (egeszkezdosokihelyek == kezdomaradek1) //kezdősban ha az egésznapos tanórák száma kiadja a maradék lehetőséget, akkor az is legyen magas
                        prioritas = 100000;
                    else if (aktualistanora.Oraszam == sokihelyek - 1 && aktualistanora.Oraszam < kotelezomaradek - 1) //ha a kötelező helyek mínusz egynél van, akkor egy picit alacsonyabb 
                        prioritas = 90000;
                    else if (egeszkezdosokihelyek == kezdosokihelyek) //kezdősben ha az egésznapos órasám ki adja a kötelezőket, akkor legyen egy kicsit alacsonyabb prioritás
                        prioritas = 80000;
                    else if (aktualistanora.Oraszam == kotelezomaradek - 1) //ha az óraszám a kötelező mínusz 1, akkor legyen egy picit alacsonyabb
                        prioritas = 70000;
                    else if (aktualistanora.Oraszam == sokihelyek - 2 && aktualistanora.Oraszam < kotelezomaradek - 2) //ha a kötelező helyek mínusz kettő van, akkor egy picit alacsonyabb
                        prioritas = 70000;
                    else if (egeszkezdosokihelyek == kezdosokihelyek - 1) // ha az egésznapos óraszám majdnem kiadja a kötelezőket de nem pontosan, akkor legyen még kicsit alacsonyabb prioritás
                        prioritas = 70000;
                    else if (egeszkezdosokihelyek == kezdomaradek1 - 1) //ha az egésznapos óraszám majdnem kiadja a lehetőségeket, akkor legyen egy picit alacsonyabb
                        prioritas = 60000;
                    else if (aktualistanora.Oraszam == sokihelyek - 2) //ha az óraszám a kötelező mínusz 2, akkor legyen egy picit alacsonyabb
                        prioritas = 60000;
                    else if (aktualistanora.Oraszam == kotelezomaradek - 2) //ha az óraszám a kötelező helyek mínusz 2  , akkor legyen egy picit alacsonyabb
                        prioritas = 50000;
                    else if (egeszkezdosokihelyek == kezdomaradek1 - 2) //ha az egésznapos óraszám messze van a lehetőségektől, akkor egy eggyel alacsonyabb
                        prioritas = 40000;
                    else if (aktualistanora.Oraszam == sokihelyek - 3) //ha az óraszám a kötelező mínusz 3, akkor legyen egy picit alacsonyabb
                        prioritas = 40000;
                    else if (egeszkezdosokihelyek == kezdosokihelyek - 2) //ha az egésznapos óraszám messze van a kötelezőktől, akkor egy eggyel alacsonyabb
                        prioritas = 40000;
                    else if (aktualistanora.Oraszam > kotelezomaradek - 3) // ha az óraszám a kötelező mínusz 3 amél nagyobb, akkor legyen egy picit alacsonyabb
                        prioritas = 30000;
                    else if (egeszkezdosokihelyek == kezdosokihelyek - 3) //ha az egésznapos óraszám messze van a kötelezőktől, akkor egy eggyel alacsonyabb
                        prioritas = 30000;
                    else if (aktualistanora.Oraszam > sokihelyek - 4) // ha az óraszám a kötelező mínusz 4 amél nagyobb, akkor legyen egy kicsit alacsonyabb
                        prioritas = 20000;
                    else if (aktualistanora.Oraszam > sokihelyek - napok_szama) // ha az óraszám a sokihelyek mínusz napok_szama amél nagyobb, akkor legyen egy kicsit alacsonyabb
                        prioritas = 15000;
                    else if (aktualistanora.Oraszam == sokihelyek - napok_szama * 2) // ha az óraszám a sokihelyek mínusz kétszer napok_szama pontosan, akkor legyen egy kicsit alacsonyabb
                        prioritas = 10000;
                    else if (aktualistanora.Oraszam > kotelezomaradek - 4) // ha az óraszám a kotelezomaradek mínusz 4 amél nagyobb, akkor legyen egy kicsit alacsonyabb
                        prioritas = 5000;
                    else if (aktualistanora.Oraszam > kotelezomaradek - napok_szama) // ha az óraszám a kotelezomaradek mínusz napok_szama amél nagyobb, akkor legyen egy kicsit alacsonyabb
                        prioritas = 2000;
                    else if (aktualistanora.Oraszam == kotelezomaradek - napok_szama * 2) // ha az óraszám a kotelezomaradek mínusz kétszer napok_szama pontosan, akkor legyen egy kicsit alacsonyabb
                        prioritas = 1000;
                    // Continuing the example, Oraszam 5 ends at 120000 - 5*2 - 1 = 119989 before
                    // the bonuses below.
                    prioritas -= kotelezomaradek * 2; // Ha van kötelező akkor csökkenjen egy kicsit a prioritás. Azt rakjuk hamarabb.
                    prioritas -= maradek2; // Ha vannak korlátozottan lehetségesek akkor csökkenjen egy picit a prioritás. Azt rakjuk hamarabb.
                    if (aktualistanora.Oraszam == 1) // Amikor egy óra az aktuális akkor többet érjen, mert könnyebb elhelyezge őket.
                        prioritas += 5000;
                    // Set by TanorakTobbOsztalyBeallitasa when the lesson's group, together with
                    // its distinct group, covers more than one class.
                    if (aktualistanora.TobbOsztaly)
                        prioritas += 5000;
                    prioritas += 100 * (aktualistanora.DuplaOraszam); // Duplákat minél hamarabb.
                    // Oraszam % 1 is nonzero only for fractional hour counts such as 2.5.
                    if ((aktualistanora.Oraszam % 1) != 0) //Ha félóra akkor azt rakjuk hamarabb.
                        prioritas += 10;
                    // ExtraPrioritas is raised or lowered in LefoglaltTanorakKonvertalas, so a
                    // later call here reflects those changes.
                    prioritas += tabla.ExtraPrioritas;
                    tabla.Prioritas = prioritas;
                }
            }
            // The same model instance is returned, with Prioritas updated on its lesson tables.
            return Model;
        }

        /// <summary>
        /// Inicializálja a tanterem prioritás sorrendjét.
        /// </summary>
        /// <param name="Tabla">Órarendi tabla.</param>
        private OrarendiTabla TablaPrioritasSzamolo(OrarendiTabla Tabla, Generator Model)
        {
            // Collects the week-pattern-0 slots of every table that is neither a lesson table nor
            // an empty-type table.
            List<OraHely> otcount = new List<OraHely>();
            foreach (OrarendiTabla ot in Model.OrarendiTablak.Where(x => x.EntitasTipus != (int)OrarendTipusEnum.Tanora && x.EntitasTipus != (int)OrarendTipusEnum.Ures))
            {
                otcount.AddRange(ot.OraHelyek.Where(x => x.Hetirend == 0));
            }
            for (Int32 i = Model.Intezmeny.LegelsoNap; i <= Model.Intezmeny.LegutolsoNap; i++)
            {
                for (Int32 j = Model.Intezmeny.LegelsoOra; j <= Model.Intezmeny.LegutolsoOra; j++)
                {
                    // Single requires the given table to hold exactly one week-pattern-0 slot for
                    // every day and hour in the institution's range, otherwise it throws.
                    OraHely orahely = Tabla.OraHelyek.Where(x => x.Nap == i && x.Ora == j && x.Hetirend == 0).Single();
                    orahely.OraHelyPrioritas = 0;
                    // A slot gets a nonzero priority only if at least one collected table marks
                    // that day and hour as mandatory.
                    if (otcount.Where(x => x.Nap == i && x.Ora == j && x.Hetirend == 0).Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).Count() > 0)
                    {
                        orahely.OraHelyPrioritas = 1000;
                        // otcount holds only week pattern 0, so the sum is over those slots. For
                        // example, two collected slots at this time with StatuszPrioritas 5 and 7
                        // give 1012.
                        orahely.OraHelyPrioritas += otcount.Where(x => x.Nap == i && x.Ora == j).Sum(x => x.StatuszPrioritas);
                    }
                }
            }
            // The table passed in is modified in place and returned.
            return Tabla;
        }


        /// <summary>
        /// Returns true only if every given table has a mandatory or possible slot at that day,
        /// hour and week pattern. It stops at the first other status, returns true for an empty
        /// list, and throws through Single if a table lacks that slot or has it more than once.
        /// </summary>
        public Boolean MindenTablabanJo(List<OrarendiTabla> tablak, Int32 nap, Int32 ora, Int32 hetirend)
        {
            foreach (OrarendiTabla tabla in tablak)
            {
                OraHely aktualis = tabla.OraHelyek.Where(x => x.Ora == ora && x.Nap == nap && x.Hetirend == hetirend).Single();
                if (aktualis.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KotelezoOra && aktualis.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.LehetsegesOra)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Összerakja a diszntikt csoportokat.
        /// </summary>
        /// <param name="Model">Generátor adatai.</param>
        public Generator Disztinktalas(Generator Model)
        {
            // For each lesson that belongs to a group, its slots are tightened by the slots of
            // other groups taught by the same teacher.
            foreach (Tanora tanora in Model.Tanorak.Where(x => x.HivCsoportID > 0))
            {
                Csoport aktcsoport = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();
                // Pairs each lesson with hours with its group id and teacher. A pair is kept when
                // it has the same teacher but a different group, shares no class with the current
                // group, and shares no class with the current group's distinct group (that last
                // check is empty when DisztinktCsopID is 0).
                foreach (var xtanora in Model.Tanorak.Where(x => x.Oraszam > 0.0)
                                                    .Join(Model.Csoportok, y => y.HivCsoportID, z => z.HivID, (y, z) => new { csoport = z.HivID, tanarid = y.HivPedagogusID })
                                                    .Where(y => (!(Model.CsoportOsztalyok.Where(co => co.CsoportID == aktcsoport.HivID).Select(x => x.OsztalyID).Intersect(Model.CsoportOsztalyok.Where(co => co.CsoportID == Model.Csoportok.Where(x => x.HivID == y.csoport).Single().HivID).Select(x => x.OsztalyID)).Any()) &&
                                                    (!Model.DisztinktCsoportOsztalyok.Where(d => aktcsoport.DisztinktCsopID > 0 && d.DisztinktCsopID == aktcsoport.DisztinktCsopID).Select(x => x.OsztalyID).Intersect(Model.CsoportOsztalyok.Where(co => co.CsoportID == Model.Csoportok.Where(x => x.HivID == y.csoport).Single().HivID).Select(x => x.OsztalyID)).Any())) &&
                                                    y.tanarid == tanora.HivPedagogusID && tanora.HivCsoportID != y.csoport))
                {
                    // Single throws unless the current lesson has exactly one lesson table.
                    foreach (OraHely orahely in Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivID && x.EntitasTipus == (int)OrarendTipusEnum.Tanora).Single().OraHelyek)
                    {
                        //Lehetsegesek másolása
                        if ((orahely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra || orahely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1))
                        {
                            // Looks up the other group's Csoport-type table and its slot at the
                            // same week pattern, day and hour.
                            OraHely csoporthely = Model.OrarendiTablak.Where(x => x.HivEntitasID == xtanora.csoport && x.EntitasTipus == (int)OrarendTipusEnum.Csoport).SingleOrDefault().OraHelyek.Where(x => x.Hetirend == orahely.Hetirend && x.Nap == orahely.Nap && x.Ora == orahely.Ora).SingleOrDefault();
                            // Statuses are treated as ordered: possible, restricted 1 to 5, then
                            // not possible. A possible or restricted-1 slot adopts the group's
                            // status if that status is restricted 1 to 5 or not possible.
                            if (!(csoporthely.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1 && csoporthely.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2 && csoporthely.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3 && csoporthely.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4 && csoporthely.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5) || csoporthely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                            {
                                orahely.OraHelyStatusz = csoporthely.OraHelyStatusz;
                            }
                        }
                        //Korlátozottan 1
                        if (orahely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2)
                        {
                            OraHely csoporthely = Model.OrarendiTablak.Where(x => x.HivEntitasID == xtanora.csoport && x.EntitasTipus == (int)OrarendTipusEnum.Csoport).SingleOrDefault().OraHelyek.Where(x => x.Hetirend == orahely.Hetirend && x.Nap == orahely.Nap && x.Ora == orahely.Ora).SingleOrDefault();
                            // A restricted-2 slot only moves to restricted 3 to 5 or not possible.
                            if (!(csoporthely.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3 && csoporthely.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4 && csoporthely.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5) || csoporthely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                            {
                                orahely.OraHelyStatusz = csoporthely.OraHelyStatusz;
                            }
                        }
                        if (orahely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3)
                        {
                            OraHely csoporthely = Model.OrarendiTablak.Where(x => x.HivEntitasID == xtanora.csoport && x.EntitasTipus == (int)OrarendTipusEnum.Csoport).SingleOrDefault().OraHelyek.Where(x => x.Hetirend == orahely.Hetirend && x.Nap == orahely.Nap && x.Ora == orahely.Ora).SingleOrDefault();
                            if (!(csoporthely.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4 && csoporthely.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5) || csoporthely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                            {
                                orahely.OraHelyStatusz = csoporthely.OraHelyStatusz;
                            }
                        }
                        //Korlátozottan2
                        if (orahely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                        {
                            OraHely csoporthely = Model.OrarendiTablak.Where(x => x.HivEntitasID == xtanora.csoport && x.EntitasTipus == (int)OrarendTipusEnum.Csoport).SingleOrDefault().OraHelyek.Where(x => x.Hetirend == orahely.Hetirend && x.Nap == orahely.Nap && x.Ora == orahely.Ora).SingleOrDefault();
                            if (csoporthely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5 || csoporthely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                            {
                                orahely.OraHelyStatusz = csoporthely.OraHelyStatusz;
                            }
                        }
                        //Korlátozottan után
                        if (orahely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                        {
                            OraHely csoporthely = Model.OrarendiTablak.Where(x => x.HivEntitasID == xtanora.csoport && x.EntitasTipus == (int)OrarendTipusEnum.Csoport).SingleOrDefault().OraHelyek.Where(x => x.Hetirend == orahely.Hetirend && x.Nap == orahely.Nap && x.Ora == orahely.Ora).SingleOrDefault();
                            // A restricted-5 slot can only become not possible.
                            if (csoporthely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                            {
                                orahely.OraHelyStatusz = csoporthely.OraHelyStatusz;
                            }
                        }
                    }
                }
            }
            // The lesson tables' slot statuses are changed in place on the returned model.
            return Model;
        }

        /// <summary>
        /// Nem aktív termek javítása.
        /// </summary>
        /// <param name="Model">Generátor adatai.</param>
        public Generator NemAktivTermekJavitasa(Generator Model)
        {
            foreach (Tanora tanora in Model.Tanorak)
            {
                List<Int32> kitorlendoek = new List<int>();
                // Room ids with no matching room in Model.Termek are collected first, so the
                // collection is not changed while it is being enumerated.
                foreach (Int32 teremid in tanora.HivTeremIDs)
                {
                    if (Model.Termek.Where(x => x.HivID == teremid).Count() == 0)
                        kitorlendoek.Add(teremid);
                }
                foreach (Int32 teremid in kitorlendoek)
                {
                    // Every occurrence is recorded separately in kitorlendoek, so a room id listed
                    // twice is also removed twice.
                    if (Model.Termek.Where(x => x.HivID == teremid).Count() == 0)
                        tanora.HivTeremIDs.Remove(teremid);
                }
            }
            return Model;
        }

        /// <summary>
        /// Lefoglalt tanórák betöltése.
        /// </summary>
        /// <param name="Model">Generátor</param>
        public Generator LefoglaltTanorakKonvertalas(Generator Model)
        {
            // Throws through the SingleOrDefault result if a lesson with hours has no lesson
            // table.
            foreach (Tanora tanora in Model.Tanorak.Where(x => x.Oraszam > 0))
            {
                foreach (OraHely orahely in Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID).SingleOrDefault().OraHelyek)
                {
                    // A slot without a preset room gets one from TeremSearch. This lookup runs for
                    // every slot, booked or not.
                    Int32 aktteremid = orahely.HivTeremID == 0 ? TeremSearch(Model, tanora, orahely.Hetirend, orahely.Nap, orahely.Ora) : orahely.HivTeremID;
                    // Only pre-booked slots are placed. TanoraAdatokBetetel returns the model that
                    // all later steps use.
                    if (orahely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LefoglaltOra)
                    {
                        Model = TanoraAdatokBetetel(Model, tanora.HivID, orahely.Nap, orahely.Ora, orahely.Hetirend, aktteremid);
                        if (tanora.HivCsoportID > 0)
                        {
                            Int32 aktnap = orahely.Nap;
                            Int32 aktora = orahely.Ora;
                            Int32 akthetirend = orahely.Hetirend;
                            Csoport aktcsoport = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();
                            // Only groups belonging to a distinct group trigger filling the same
                            // time slot with parallel lessons.
                            if (aktcsoport.DisztinktCsopID > 0)
                            {
                                // The teachers and groups already used at this time slot, starting
                                // with the booked lesson's own.
                                List<int> tanarok = new List<Int32>() { tanora.HivPedagogusID };
                                List<Int32> csoportok = new List<int>() { aktcsoport.HivID };
                                Int32 lehetodrszamossz = 0;
                                // Slots and priorities are refreshed each round so the choice
                                // reflects earlier placements. The loop ends when no unused group
                                // is left or the number of unused groups did not change since the
                                // last round, which means nothing was placed. Trace with groups A
                                // (booked), B and C: round 1 sees 2 and places B, round 2 sees 1
                                // and places C, round 3 sees 0 and stops. If B gets no room, round
                                // 2 sees 2 again and stops.
                                while (true)
                                {
                                    Model = TanoraOrahelyFrissites(Model);
                                    Model = PrioritasSzamolo(Model);
                                    List<Csoport> lehetsegescsoportok = Model.Csoportok.Where(x => x.DisztinktCsopID == aktcsoport.DisztinktCsopID && !(csoportok.Contains(x.HivID))).ToList();
                                    if (lehetsegescsoportok.Count() == 0 || lehetodrszamossz == lehetsegescsoportok.Count())
                                        break;
                                    if (lehetodrszamossz != lehetsegescsoportok.Count())
                                        lehetodrszamossz = lehetsegescsoportok.Count();
                                    try
                                    {
                                        // Takes the highest-priority lesson over half an hour long
                                        // from an unused group, whose teacher is not yet used.
                                        // First throws when there is none, and the empty catch
                                        // lets the next round stop on the unchanged count.
                                        Tanora lehetsegestan = Model.Tanorak.Where(x => x.Oraszam > 0.5 && lehetsegescsoportok.Any(y => y.HivID == x.HivCsoportID) && !tanarok.Contains(x.HivPedagogusID)).OrderByDescending(x => Model.OrarendiTablak.Where(y => y.HivEntitasID == x.HivID && y.EntitasTipus == (int)OrarendTipusEnum.Tanora).Single().Prioritas).First();
                                        Int32 lehetoteremid = TeremSearch(Model, lehetsegestan, akthetirend, aktnap, aktora);
                                        // A room id of 0 or less means no room was found, so
                                        // nothing is recorded and the next round ends the loop.
                                        if (lehetoteremid > 0)
                                        {
                                            csoportok.Add(lehetsegestan.HivCsoportID);
                                            tanarok.Add(lehetsegestan.HivPedagogusID);
                                            Model = TanoraAdatokBetetel(Model, lehetsegestan.HivID, aktnap, aktora, akthetirend, lehetoteremid);
                                        }
                                    }
                                    catch { }
                                }
                                // Lessons of the used groups whose teacher was not used at this
                                // slot get +100, which PrioritasSzamolo later adds to their score.
                                foreach (OrarendiTabla ot in Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora).Where(x => Model.Tanorak.Where(y => y.HivID == x.HivEntitasID && (csoportok.Contains(y.HivCsoportID) && !tanarok.Contains(y.HivPedagogusID))).Any()))
                                {
                                    ot.ExtraPrioritas += 100;
                                }
                                // Lessons of the used groups taught by a used teacher, whose extra
                                // priority is above 50, lose 50.
                                foreach (OrarendiTabla add in Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.ExtraPrioritas > 50).Where(x => Model.Tanorak.Where(y => y.HivID == x.HivEntitasID && (csoportok.Contains(y.HivCsoportID) && tanarok.Contains(y.HivPedagogusID))).Any()))
                                {
                                    add.ExtraPrioritas -= 50;
                                }
                            }
                        }
                    }
                }
            }
            return Model;
        }

        /// <summary>
        /// Nem elérhető órákat véglegesen üreses órává alakítja.
        /// </summary>
        /// <param name="Model">Generátor.</param>
        public Generator VeglegesenUresAdatokBetoltese(Generator Model)
        {
            // Only lessons with hours are changed. Their not-possible slots become permanently
            // empty, and other statuses stay.
            foreach (Tanora tanora in Model.Tanorak.Where(x => x.Oraszam > 0.0))
            {
                foreach (OraHely orahely in Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID).SingleOrDefault().OraHelyek)
                {
                    if (orahely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                    {
                        orahely.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                    }
                }
            }
            return Model;
        }

        /// <summary>
        /// Nem megfelelő óraszámokat javítása.
        /// </summary>
        /// <param name="Model">Generátor maradka.</param>
        public Generator NemMegfeleloOraszamokJavitasa(Generator Model)
        {
            // The number of week patterns minus one decides which fractions of an hour are
            // allowed.
            Int32 hetirendszam = Model.Hetirendek.Count() - 1;

            foreach (Tanora tanora in Model.Tanorak.Where(x => x.Oraszam % 1 != 0))
            {
                // With one week pattern, every fractional hour count is floored.
                if (hetirendszam == 0 && tanora.Oraszam % 1 != 0)
                    tanora.Oraszam = Math.Floor(tanora.Oraszam);
                // With three patterns only .5 is kept, so 2.5 stays and 2.3 becomes 2.
                if (hetirendszam == 2 && (tanora.Oraszam % 1 != 0 && tanora.Oraszam % 1 != 0.5))
                    tanora.Oraszam = Math.Floor(tanora.Oraszam);
                // With four patterns thirds are allowed. Since they are not exact in binary, the
                // fraction is compared after rounding to two decimals, so 1.333 stays.
                if (hetirendszam == 3 && (tanora.Oraszam % 1 != 0 && Math.Round(tanora.Oraszam % 1, 2) != 0.33 && Math.Round(tanora.Oraszam % 1, 2) != 0.66 && Math.Round(tanora.Oraszam % 1, 2) != 0.67))
                    tanora.Oraszam = Math.Floor(tanora.Oraszam);
                // With five patterns only quarters are kept, so 1.75 stays and 1.6 becomes 1. For
                // any other pattern count, values are left unchanged.
                if (hetirendszam == 4 && (tanora.Oraszam % 1 != 0 && tanora.Oraszam % 1 != 0.25 && tanora.Oraszam % 1 != 0.5 && tanora.Oraszam % 1 != 0.75))
                    tanora.Oraszam = Math.Floor(tanora.Oraszam);
            }
            return Model;
        }

        /// <summary>
        /// Floors every fractional hour count, whatever the number of week patterns, so 2.5 becomes
        /// 2.
        /// </summary>
        public Generator MindenOraszamJavitasa(Generator Model)
        {
            foreach (Tanora tanora in Model.Tanorak.Where(x => x.Oraszam % 1 != 0))
            {
                tanora.Oraszam = Math.Floor(tanora.Oraszam);
            }
            return Model;
        }

        public Generator TanorakTobbOsztalyBeallitasa(Generator Model)
        {
            // For each lesson with a group, gathers the distinct classes of its group and, when
            // the group has a distinct group, of that distinct group too.
            foreach (Tanora tanora in Model.Tanorak.Where(x => x.HivCsoportID > 0))
            {
                List<Int32> osztalyok = new List<int>();
                foreach (CsoportOsztaly osztalytanora in Model.CsoportOsztalyok.Where(x => x.CsoportID == tanora.HivCsoportID))
                {
                    if (!osztalyok.Contains(osztalytanora.OsztalyID))
                        osztalyok.Add(osztalytanora.OsztalyID);
                }
                // Single throws if the lesson's group is missing from Csoportok.
                Int32 dcsopid = Model.Csoportok.Single(y => y.HivID == tanora.HivCsoportID).DisztinktCsopID;
                if (dcsopid > 0)
                {
                    foreach (DisztinktCsoportOsztaly disztinktcsoporttanora in Model.DisztinktCsoportOsztalyok.Where(x => x.DisztinktCsopID == dcsopid))
                    {
                        if (!osztalyok.Contains(disztinktcsoporttanora.OsztalyID))
                            osztalyok.Add(disztinktcsoporttanora.OsztalyID);
                    }
                }
                // True when more than one distinct class is involved. PrioritasSzamolo then adds
                // 5000 to that lesson's priority.
                tanora.TobbOsztaly = osztalyok.Count() > 1;
            }
            return Model;
        }
    }
}
