/*
 * Builds timetable placements for one lesson whose group belongs to a set of parallel groups
 * (groups that share a DisztinktCsopID). AdatokUtkozoDisztinktCsoportokhoz gathers that set's
 * groups, lessons, classes and hour totals. It also builds a per-hour priority grid from the
 * lesson group's own timetables. For a set of exactly two groups, UtkozoGeneralasKetCsoportra
 * pairs hours of the two groups so that the lessons in a pair have different teachers, and FF40
 * puts both lessons of each pair into the same day and hour. FF30 and FF20 instead place one
 * lesson hour by hour at random free slots. Every routine threads the Generator through
 * TeremSearch and TanoraAdatokBetetel and marks each used slot VeglegesOra so it is not picked
 * again.
 */
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace OrarendGenerator.Classes
{
    public partial class OrarendGeneratorHelper : IDisposable
    {
        /// <summary>
        /// Places each teacher-disjoint pair from UtkozoGeneralasKetCsoportra into one randomly
        /// chosen slot of the priority grid and returns the updated Model.
        /// </summary>
        private Generator FF40(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            UtkozoOraszamResponse adatok = AdatokUtkozoDisztinktCsoportokhoz(Model, tanora);
            Random random = new Random();

            List<Tuple<PrioTanora, PrioTanora>> tlist = new List<Tuple<PrioTanora, PrioTanora>>();
            // Pairs are only built for a set of exactly two groups; otherwise tlist stays empty,
            // the loop does nothing and Model comes back unchanged.
            if (adatok.Csoportok.Count() == 2)
                tlist = UtkozoGeneralasKetCsoportra(adatok);

            // Day/lesson records that stop a later pair from using a day on which one of its
            // lessons is already placed.
            var elhasznalva = new List<CompareTanora>();
            
                foreach (var elem in tlist)
                {
                    OraHely oh = null;
                    // Both queries are deferred, so each Count and ElementAt re-reads elhasznalva
                    // and the slot statuses; slots set to VeglegesOra by earlier pairs drop out.
                    IEnumerable<OraHely> khelyek = adatok.PriorizaltOrarendiTabla.OraHelyek
                        .Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra &&
                        !elhasznalva.Any(y => y.Tanora == elem.Item1.Tanora.HivID && y.Nap == x.Nap) &&
                        !elhasznalva.Any(y => y.Tanora == elem.Item2.Tanora.HivID && y.Nap == x.Nap)
                        );
                    IEnumerable<OraHely> lhelyek = adatok.PriorizaltOrarendiTabla.OraHelyek
                        .Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra &&
                        !elhasznalva.Any(y => y.Tanora == elem.Item1.Tanora.HivID && y.Nap == x.Nap) &&
                        !elhasznalva.Any(y => y.Tanora == elem.Item2.Tanora.HivID && y.Nap == x.Nap)
                        );

                    // Mandatory slots win over possible ones; if neither kind is left, the pair is
                    // skipped and its lessons stay unplaced.
                    if (khelyek.Count() > 0)
                    {
                        oh = khelyek.ElementAt(random.Next(khelyek.Count()));
                    }
                    else if (lhelyek.Count() > 0)
                    {
                        oh = lhelyek.ElementAt(random.Next(lhelyek.Count()));
                    }
                    
                    if (oh != null)
                    {
                        int termid;
                        // Single throws unless exactly one lesson in Model has this HivID.
                        termid = TeremSearch(Model, Model.Tanorak.Where(x => x.HivID == elem.Item1.Tanora.HivID).Single(), 0, oh.Nap, oh.Ora);
                        Model = TanoraAdatokBetetel(Model, elem.Item1.Tanora.HivID, oh.Nap, oh.Ora, 0, termid);

                        // This search runs on the Model returned by the first placement, so it
                        // already sees the first lesson in this slot.
                        termid = TeremSearch(Model, Model.Tanorak.Where(x => x.HivID == elem.Item2.Tanora.HivID).Single(), 0, oh.Nap, oh.Ora);
                        Model = TanoraAdatokBetetel(Model, elem.Item2.Tanora.HivID, oh.Nap, oh.Ora, 0, termid);
                        
                        
                                // The day is recorded only when at least one of the two lessons
                                // may not occur twice on one day, and it is recorded for both
                                // lessons; if both allow it, the same day stays open for them.
                                if (!elem.Item1.Tanora.LehetAznap || !elem.Item2.Tanora.LehetAznap)
                                {
                                    elhasznalva.Add(new CompareTanora(oh.Nap, elem.Item1.Tanora.HivID));
                                    elhasznalva.Add(new CompareTanora(oh.Nap, elem.Item2.Tanora.HivID));
                                }

                                // Closing the grid slot means each slot receives at most one pair.
                                oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;                            
                        
                    }
                }
            return Model;
        }
        /// <summary>
        /// Places the lesson one hour at a time into random mandatory or possible slots of the
        /// given table. Each time, it also places one lesson of every other group in the model into
        /// the same day and hour.
        /// </summary>
        private Generator FF30(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            var otabla = tabla;
            Random random = new Random();
            // The loop ends when Oraszam is below 1, or through the catch once no mandatory or
            // possible slot is left.
            while (tanora.Oraszam >= 1)
            {
                OraHely oh = null;
                try
                {
                    IEnumerable<OraHely> hely;
                    hely = otabla.OraHelyek.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra || x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra);
                    // With no candidate, random.Next(0) returns 0 and ElementAt(0) throws. The
                    // catch then leaves the lesson with the hours it has left.
                    oh = hely.ElementAt(random.Next(hely.Count()));
                }
                catch
                {
                    break;
                }
                if (oh == null)
                    continue;
                int termid;
                termid = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);


                Model = TanoraAdatokBetetel(Model, tanora.HivID, oh.Nap, oh.Ora, 0, termid);

                oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;


                // mivel utkozo oraszamu csoporttal beosztottam, a kisebb elszorasu tobbi csoport tanorait is ehhez az oraszamhoz igazitom
                Csoport cs1 = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();
                // This runs over every group in Model other than the lesson's own group, not only
                // its parallel set.
                foreach (var c in Model.Csoportok.Where(x => x.HivID != tanora.HivCsoportID))
                {
                    // First throws if a group has no lesson, and only that group's first lesson is
                    // ever placed here.
                    Tanora csoport2tanora = Model.Tanorak.Where(y => y.HivCsoportID == c.HivID).First();
                    termid = 0;
                    // TeremSearch is repeated for the other group's lesson while termid is still 0
                    // and TeremGood reports false for the following hour.
                    while (termid == 0 && !TeremGood(Model, 0, oh.Nap, oh.Ora + 1, termid))
                    {
                        termid = TeremSearch(Model, csoport2tanora, 0, oh.Nap, oh.Ora);
                    }
                    // The other group's lesson gets the same day and hour as the main lesson, with
                    // whatever room the search loop ended on.
                    Model = TanoraAdatokBetetel(Model, csoport2tanora.HivID, oh.Nap, oh.Ora, 0, termid);
                }
            }
            return Model;
        }
        /// <summary>
        /// Like FF30, but it only uses mandatory slots whose Hetirend is 0 and it places nothing
        /// for other groups.
        /// </summary>
        private Generator FF20(Generator Model, OrarendiTabla tabla, Tanora tanora)
        {
            var otabla = tabla;            
            Random random = new Random();
            while (tanora.Oraszam >= 1)
            {
                OraHely oh = null;
                try
                {
                    // A slot leaves this set once it is marked VeglegesOra, so the catch ends the
                    // loop when every matching slot is used.
                    var hely = otabla.OraHelyek.Where(x => x.Hetirend == 0 &&
                        (x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra));
                    oh = hely.ElementAt(random.Next(hely.Count()));

                }
                catch
                {
                    break;
                }
                if (oh == null)
                    continue;
                int termid = TeremSearch(Model, tanora, 0, oh.Nap, oh.Ora);
                Model = TanoraAdatokBetetel(Model, tanora.HivID, oh.Nap, oh.Ora, 0, termid);
                oh.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
            }
            return Model;
        }
        /// <summary>
        /// Collects everything the paired placement needs about the lesson's parallel set into one
        /// UtkozoOraszamResponse, including a fresh priority grid that is separate from the model's
        /// own tables.
        /// </summary>
        private UtkozoOraszamResponse AdatokUtkozoDisztinktCsoportokhoz(Generator Model, Tanora tanora)
        {
            UtkozoOraszamResponse response = new UtkozoOraszamResponse();
            Csoport csoport = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single();
            // The groups of the lesson's parallel set are collected, and these are the groups whose hour
            // totals set the maximum.
            List<Csoport> csoportok = Model.Csoportok.Where(x => x.DisztinktCsopID == csoport.DisztinktCsopID).ToList();
            List<Osztaly> osztalyok = new List<Osztaly>();

            int utkozo = csoportok.Count;
            double max = 0;
            double tmax = 0;
            
            foreach (Csoport cs in csoportok)
            {
                double count = 0;
                // Sum of hour counts per group; for example, groups with totals 3, 5 and 4 give a
                // max of 5.
                foreach (Tanora by in Model.Tanorak.Where(x => x.HivCsoportID == cs.HivID))
                {
                    count += by.Oraszam;
                }
                if (count > max) max = count;

                foreach (CsoportOsztaly cso in Model.CsoportOsztalyok.Where(x => x.CsoportID == cs.HivID))
                {
                    if (!osztalyok.Any(x => x.HivID == cso.OsztalyID))
                    {
                        osztalyok.Add(Model.Osztalyok.Where(x => x.HivID == cso.OsztalyID).Single());
                    }
                }
            }
                    
                    // Classes linked to the whole parallel set are added with the same HivID
                    // deduplication, so a class reached both ways is listed once.
                    foreach (var cso in Model.DisztinktCsoportOsztalyok.Where(x => x.DisztinktCsopID == csoport.DisztinktCsopID))
                    {
                        if (!osztalyok.Any(x => x.HivID == cso.OsztalyID))
                        {
                            osztalyok.Add(Model.Osztalyok.Where(x => x.HivID == cso.OsztalyID).Single());
                        }
                    }

            // tmax is the largest total hours of any single subject across all lessons in Model,
            // not only within this set.
            foreach (var tt in Model.Tantargyak)
            {
                double count = 0;

                foreach (var by in Model.Tanorak.Where(x => x.HivTantargyID == tt.HivID))
                {
                    count += by.Oraszam;
                }
                if (count > tmax) tmax = count;
            }

            // Ceiling rounds a fractional total up, so 4.5 becomes 5.
            response.Oraszam = Convert.ToInt32(Math.Ceiling(max));
            response.TantargyOraszam = Convert.ToInt32(Math.Ceiling(tmax));
            response.Csoportok = csoportok;
            response.Tanorak = Model.Tanorak.Where(x => csoportok.Any(c => c.HivID == x.HivCsoportID));
            // Teachers are taken only from the lesson's own group, while Tanorak covers every
            // group in the set.
            response.Pedagogusok = Model.Pedagogusok.Where(x => Model.Tanorak.Any(y => y.HivPedagogusID == x.HivID && y.HivCsoportID == tanora.HivCsoportID));
            response.Osztalyok = osztalyok;
            response.IsDuplaora = false;
            response.IsLehetAznap = false;
            // Each flag is true if at least one lesson in the set has a double hour or may occur
            // twice a day.
            foreach (var item in response.Tanorak)
            {
                if (item.DuplaOraszam > 0) response.IsDuplaora = true;
                if (item.LehetAznap) response.IsLehetAznap = true;
            }
                    var hely = new List<OraHely>();
                    OrarendiTabla ortbl = new OrarendiTabla();
                    // For every day and hour in the institution's range, the status starts at
                    // KotelezoOra and is folded through OrahelyStatuszCompare over all matching
                    // slots of this group's timetables; an hour with no such slot stays
                    // KotelezoOra.
                    for (int nap = Model.Intezmeny.LegelsoNap; nap <= Model.Intezmeny.LegutolsoNap; nap++)
                    {
                        for (int ora = Model.Intezmeny.LegelsoOra; ora <= Model.Intezmeny.LegutolsoOra; ora++)
                        {
                            OrarendSzerkesztoOraHelyStatusz os = OrarendSzerkesztoOraHelyStatusz.KotelezoOra;
                            foreach (OrarendiTabla ogt in Model.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Csoport && x.HivEntitasID == tanora.HivCsoportID))
                            {
                                foreach (OraHely ohely in ogt.OraHelyek.Where(x => x.Nap == nap && x.Ora == ora))
                                {
                                    os = OrahelyStatuszCompare(ohely.OraHelyStatusz, os);
                                }
                            }
                            // The grid holds new OraHely objects, so marking them VeglegesOra in
                            // FF40 leaves the model's timetables untouched.
                            hely.Add(new OraHely(nap, ora, 0, os));
                        }
                    }
                    ortbl.OraHelyek = hely;
                    response.PriorizaltOrarendiTabla = ortbl;
                
            // The possible count includes the mandatory ones: 3 mandatory and 5 possible slots
            // give 3 and 8.
            response.PrioKotelezoOraszam = hely.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).Count();
            response.PrioLehetsegesOraszam = response.PrioKotelezoOraszam + hely.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra).Count();
            return response;
        }
        /// <summary>
        /// Pairs every hour of the first group's lessons with an hour of the last group's lessons
        /// taught by a different teacher, retrying with raised priorities when a second-group hour
        /// fits nowhere. For example, A (teacher P, 2 hours) against B (Q, 1) and C (P, 1): round 0
        /// pairs A with B, then C only finds P and its Prio goes to 3; round 1 tries C first and it
        /// fails again, then B pairs with A; loop reaches 2 and one pair (A, B) is returned.
        /// </summary>
        private List<Tuple<PrioTanora,PrioTanora>> UtkozoGeneralasKetCsoportra(UtkozoOraszamResponse adatok)
        {
            List<Tuple<PrioTanora, PrioTanora>> uelem = new List<Tuple<PrioTanora, PrioTanora>>();
            List<Tuple<PrioTanora, PrioTanora>> relem = new List<Tuple<PrioTanora, PrioTanora>>();
            // With the two-group check in FF40, First and Last are the two distinct groups of the
            // set.
            Csoport cs1 = adatok.Csoportok.First();
            Csoport cs2 = adatok.Csoportok.Last();

            // One entry per hour, so a 3-hour lesson adds three unpaired entries to uelem and
            // three to relem.
            foreach (var tanora in adatok.Tanorak.Where(x => x.HivCsoportID == cs1.HivID))
            {
                for (int i = 0; i < tanora.Oraszam; i++)
                {   
                    var t1 = new PrioTanora(tanora, 1);
                    var t2 = new PrioTanora(tanora, 1);
                    uelem.Add(new Tuple<PrioTanora, PrioTanora>(t1, null));
                    relem.Add(new Tuple<PrioTanora, PrioTanora>(t2, null));
                }
            }

            List<PrioTanora> lastelem = new List<PrioTanora>();

            // Second-group hours keep their PrioTanora objects across rounds, so Prio raised in
            // one round carries into the next ordering.
            foreach (var lastanora in adatok.Tanorak.Where(x => x.HivCsoportID == cs2.HivID))
            {
                for (int i = 0; i < lastanora.Oraszam; i++)
                {
                    var pri = new PrioTanora(lastanora, 1);
                    lastelem.Add(pri);
                }
            }
            int loop = 0;
            while (true)
            {
                // Pairing repeats until every first-group lesson has a second-group partner, or
                // each second-group lesson has had a round to be tried first.
                if (uelem.Any(x => x.Item2 == null) == false || loop >= lastelem.Count)
                    break;
                // Every round after the first starts from the untouched relem copies, so no
                // second-group lesson is paired twice.
                if (loop > 0)
                    uelem = relem.Select(x => new Tuple<PrioTanora, PrioTanora>(new PrioTanora(new Tanora(x.Item1.Tanora), x.Item1.Prio), null)).ToList();
                // The sort is done once when the loop starts, so Prio changes during this round
                // only affect the next round; equal priorities keep their original order.
                foreach (var prelem in lastelem.OrderByDescending(x => x.Prio))
                {
                    // Once every first-group lesson has a partner, the rest stay unpaired.
                    if (uelem.Any(x => x.Item2 == null) == false)
                        break;
                    bool hibafelt = false;
                    // The break right after Add and Remove is needed because uelem is being
                    // enumerated; continuing the Where after changing the list would throw.
                    foreach (var item in uelem.Where(x => x.Item2 == null))
                    {
                        if (item.Item1.Tanora.HivPedagogusID != prelem.Tanora.HivPedagogusID)
                        {
                            hibafelt = true;
                            uelem.Add(new Tuple<PrioTanora, PrioTanora>(new PrioTanora(item.Item1.Tanora, item.Item1.Prio), new PrioTanora(prelem.Tanora, prelem.Prio)));
                            uelem.Remove(item);
                            break;
                        }
                    }
                    // When every unpaired entry shares this lesson's teacher, all pairs made so
                    // far this round are dropped, uelem is rebuilt unpaired from relem, and this
                    // lesson's Prio grows by relem.Count so it is tried earlier next round.
                    if (hibafelt == false)
                    {
                        uelem = new List<Tuple<PrioTanora, PrioTanora>>();
                        foreach(var item in relem)
                        {
                            prelem.Prio++;
                            uelem.Add(new Tuple<PrioTanora, PrioTanora>(new PrioTanora(new Tanora(item.Item1.Tanora), item.Item1.Prio), null));
                        }
                    }                    
                }
                loop++;
            }
            // Only complete pairs are handed on; a lesson left without a partner keeps its hours.
            return uelem.Where(x => x.Item2 != null).ToList();
        }
        /// <summary>
        /// Returns the Model argument as it is; Original and tanora do not affect the result.
        /// </summary>
        public Generator SwitcherForTanora(Generator Original, Generator Model, Tanora tanora)
        {
            return Model;
        }
    }
}
