/*
 * Assigns scheduling priorities to the timetable tables of lessons and answers questions about
 * groups that belong to a parallel set. FastForwardTiering goes through each lesson's tables,
 * meaning those with EntitasTipus 0 whose HivEntitasID matches the lesson. It counts slot statuses
 * and usable days in week pattern 0 and sets Prioritas from a ladder of rules. Three group helpers
 * feed those rules, and two of them rest on EllenorizCsoportTobbCsoportEgyTanarDisztinkt.
 * FastForwardEmpty instead zeroes both priority fields, and both methods change the tables in
 * place and return the same Generator they received.
 */
using OrarendGenerator.Enums;
using System;
using System.Linq;

namespace OrarendGenerator.Classes
{
    public partial class OrarendGeneratorHelper : IDisposable
    {
        /// <summary>
        /// Prioritas ends as 0 when no rule matches, otherwise as a value from 20 to 99. The rules
        /// are tested in ascending order of value and each match overwrites the previous one, so
        /// the result is the largest value whose condition holds.
        /// </summary>
        private Generator FastForwardTiering(Generator Model)
        {
            Int32 HetMaxOrak = Model.Intezmeny.LegutolsoOra - Model.Intezmeny.LegelsoOra;
            Int32 Prio = 0;

            Int32 LehetsegesOraSzam = 0;
            Int32 LehetsegesOraSzamKorlatozottHetirend1 = 0;
            Int32 LehetsegesOraSzamKorlatozottHetirend2345 = 0;

            Int32 LehetsegesNapSzam = 0;
            Int32 LehetsegesNapSzam2 = 0;
            Int32 TanoraInt = 0;

            foreach (Tanora t in Model.Tanorak)
            {
                foreach (OrarendiTabla ot in Model.OrarendiTablak.Where(x => x.EntitasTipus == 0 && x.HivEntitasID == t.HivID))
                {
                    // A lesson with no hours gets priority 0 and skips all counting.
                    if (t.Oraszam == 0)
                    {
                        ot.Prioritas = 0;
                        continue;
                    }

                    Prio = 0;

                    // Only slots with Hetirend 0 are counted here and in the day loops below.
                    LehetsegesOraSzam = ot.OraHelyek.Where(x => x.Hetirend == 0).Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).Count();
                    LehetsegesOraSzamKorlatozottHetirend1 = ot.OraHelyek.Where(x => x.Hetirend == 0).Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra).Count();
                    // The negated conjunction is true when the status is one of
                    // KorlatozottanLehetsegesOra1 to 4, so with the OR the count covers statuses 1
                    // to 5.
                    LehetsegesOraSzamKorlatozottHetirend2345 = ot.OraHelyek.Where(x => x.Hetirend == 0).Where(x => !(x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1
                                                                                                           && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2
                                                                                                           && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3
                                                                                                           && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                                                                                                           || x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5).Count();

                    LehetsegesNapSzam = 0;
                    // Counts the days from LegelsoNap to LegutolsoNap inclusive that have at least
                    // one KotelezoOra slot; KotelezoOra slots on two days give 2.
                    for (Int32 i = Model.Intezmeny.LegelsoNap; i <= Model.Intezmeny.LegutolsoNap; i++)
                    {
                        if (ot.OraHelyek.Where(x => x.Hetirend == 0 && x.Nap == i).Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).Count() > 0)
                            LehetsegesNapSzam = LehetsegesNapSzam + 1;
                    }

                    LehetsegesNapSzam2 = 0;
                    // Counts the days that have a KotelezoOra or LehetsegesOra slot; this is the
                    // day count the rules below use.
                    for (Int32 i = Model.Intezmeny.LegelsoNap; i <= Model.Intezmeny.LegutolsoNap; i++)
                    {
                        if (ot.OraHelyek.Where(x => x.Hetirend == 0 && x.Nap == i)
                                            .Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra || x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra).Count() > 0)
                            LehetsegesNapSzam2 = LehetsegesNapSzam2 + 1;
                    }

                    TanoraInt = Convert.ToInt32(t.Oraszam - t.DuplaOraszam);
                    // Sum of the KotelezoOra and LehetsegesOra slot counts, which the 98 and 99
                    // rules compare with Oraszam.
                    Int32 Kotelezo12 = LehetsegesOraSzam + LehetsegesOraSzamKorlatozottHetirend1;
                    Int32 Kotelezo12345 = Kotelezo12 + LehetsegesOraSzamKorlatozottHetirend2345;

                    //ha a nap szama jobb mint az ora szama es nem lehet aznap es osztaly
                    if (LehetsegesNapSzam2 > t.Oraszam && t.LehetAznap == false && t.HivOsztalyID > 0)
                        Prio = 20;

                    //ha a nap szama jobb mint az ora szama es nem lehet aznap es Disztinkt tanar Disztinkt csop
                    if (LehetsegesNapSzam2 > t.Oraszam && t.LehetAznap == false &&
                        DisztinkTanarDisztinktCsoport(Model, t.HivCsoportID) && TobbOsztalyCsoport(Model, t.HivCsoportID) == false)
                        Prio = 30;

                    // This rule has no day-count condition, so any group in a parallel set where
                    // some teacher teaches two of its groups gets at least 40.
                    if (NemDisztinkTanarDisztinktCsoport(Model, t.HivCsoportID) == true)
                        Prio = 40;

                    //ha a nap szama jobb mint az ora szama es nem lehet aznap es Disztinkt tanar Disztinkt csop
                    if (LehetsegesNapSzam2 > t.Oraszam && t.LehetAznap == false &&
                        DisztinkTanarDisztinktCsoport(Model, t.HivCsoportID) && TobbOsztalyCsoport(Model, t.HivCsoportID) == true)
                        Prio = 59;


                    //ha a lehetsegesnapszam = oraszam es nem lehet aznap es oszt
                    if (LehetsegesNapSzam2 == t.Oraszam - t.DuplaOraszam && LehetsegesNapSzam2 == t.Oraszam && t.LehetAznap == false && t.HivOsztalyID > 0)
                        Prio = 68;

                    //ha a lehetsegesnapszam = oraszam es nem lehet aznap es Disztinkt tanar Disztinkt csop
                    if (LehetsegesNapSzam2 == t.Oraszam - t.DuplaOraszam && LehetsegesNapSzam2 == t.Oraszam && t.LehetAznap == false &&
                        DisztinkTanarDisztinktCsoport(Model, t.HivCsoportID) && TobbOsztalyCsoport(Model, t.HivCsoportID) == false)
                        Prio = 69;

                    //ha a lehetsegesnapszam = oraszam es nem lehet aznap es Disztinkt tanar Disztinkt csop
                    if (LehetsegesNapSzam2 == t.Oraszam - t.DuplaOraszam && LehetsegesNapSzam2 == t.Oraszam && t.LehetAznap == false
                        && DisztinkTanarDisztinktCsoport(Model, t.HivCsoportID) && TobbOsztalyCsoport(Model, t.HivCsoportID) == true)
                        Prio = 70;

                    // The 68 to 70 rules above need the day count to equal both Oraszam and
                    // Oraszam minus DuplaOraszam, which holds only when DuplaOraszam is zero. For
                    // example, Oraszam 4, DuplaOraszam 1 and three usable days give 3 == 4-1, 6 >
                    // 4 and 3 < 4, so a class lesson with LehetAznap false gets 78.
                    if (LehetsegesNapSzam2 == t.Oraszam - t.DuplaOraszam && LehetsegesNapSzam2 * 2 > t.Oraszam
                        && LehetsegesNapSzam2 < t.Oraszam && t.LehetAznap == false && t.HivOsztalyID > 0)
                        Prio = 78;

                    // Unlike the 69 and 70 rules, this one does not check TobbOsztalyCsoport.
                    if (LehetsegesNapSzam2 == t.Oraszam - t.DuplaOraszam && LehetsegesNapSzam2 * 2 > t.Oraszam &&
                        LehetsegesNapSzam2 < t.Oraszam && t.LehetAznap == false && DisztinkTanarDisztinktCsoport(Model, t.HivCsoportID))
                        Prio = 79;

                    // With the day count equal to Oraszam minus DuplaOraszam and doubled equal to
                    // Oraszam, DuplaOraszam must be half of Oraszam, for example Oraszam 4,
                    // DuplaOraszam 2 and two usable days; LehetAznap is not checked in rules 88 to
                    // 90.
                    if (LehetsegesNapSzam2 == t.Oraszam - t.DuplaOraszam
                        && LehetsegesNapSzam2 * 2 == t.Oraszam && t.HivOsztalyID > 0)
                        Prio = 88;

                    if (LehetsegesNapSzam2 == t.Oraszam - t.DuplaOraszam && LehetsegesNapSzam2 * 2 == t.Oraszam
                        && DisztinkTanarDisztinktCsoport(Model, t.HivCsoportID) && TobbOsztalyCsoport(Model, t.HivCsoportID) == false)
                        Prio = 89;

                    if (LehetsegesNapSzam2 == t.Oraszam - t.DuplaOraszam && LehetsegesNapSzam2 * 2 == t.Oraszam
                        && DisztinkTanarDisztinktCsoport(Model, t.HivCsoportID) && TobbOsztalyCsoport(Model, t.HivCsoportID) == true)
                        Prio = 90;

                    // These last rules override all the others: when the usable slots exactly
                    // match the hours, for example 3 hours and 3 slots, the table gets 98 for a
                    // class lesson and 99 for a qualifying parallel group.
                    if (Kotelezo12 == t.Oraszam && t.HivOsztalyID > 0)
                        Prio = 98;

                    if (Kotelezo12 == t.Oraszam && DisztinkTanarDisztinktCsoport(Model, t.HivCsoportID))
                        Prio = 99;

                    // Written even when Prio is 0, so the value left from an earlier run is always
                    // replaced.
                    ot.Prioritas = Prio;
                }
            }

            return Model;
        }

        /// <summary>
        /// True when the group is linked to more than one row in CsoportOsztalyok, or when its
        /// parallel set has more than one row in DisztinktCsoportOsztalyok.
        /// </summary>
        public Boolean TobbOsztalyCsoport(Generator Model, Int32 csoportId)
        {
            if (csoportId == 0)
                return false;

            if (Model.CsoportOsztalyok.Count(x => x.CsoportID == csoportId) > 1)
                return true;

            // Single throws if no group, or more than one group, has this HivID.
            Csoport cs = Model.Csoportok.Where(x => x.HivID == csoportId).Single();

            if (cs.DisztinktCsopID == 0)
                return false;

            if (Model.DisztinktCsoportOsztalyok.Where(x => x.DisztinktCsopID == cs.DisztinktCsopID).Count() > 1)
                return true;

            return false;
        }

        //Csak Disztinkt Csoporttal es Disztinkt Tanarral rendelkezoknek
        public Boolean DisztinkTanarDisztinktCsoport(Generator Model, Int32 csoportId)
        {
            if (csoportId == 0)
                return false;

            // Single throws unless exactly one group has this HivID.
            Csoport cs = Model.Csoportok.Where(x => x.HivID == csoportId).Single();
            if (cs.DisztinktCsopID == 0)
                return false;

            // So the result is true only for a group in a parallel set where no teacher teaches
            // two of the set's groups.
            if (EllenorizCsoportTobbCsoportEgyTanarDisztinkt(Model, csoportId) == false)
                return false;

            return true;
        }

        //Tanar Disztinkt csoportok es nem disztinkt csoportok
        public Boolean NemDisztinkTanarDisztinktCsoport(Generator Model, Int32 csoportId)
        {
            if (csoportId == 0)
                return false;

            Csoport cs = Model.Csoportok.Where(x => x.HivID == csoportId).Single();
            if (cs.DisztinktCsopID == 0)
                return false;

            // For a nonzero group with a nonzero DisztinktCsopID, exactly one of this method and
            // DisztinkTanarDisztinktCsoport returns true.
            if (EllenorizCsoportTobbCsoportEgyTanarDisztinkt(Model, csoportId) == true)
                return false;

            return true;
        }

        /// <summary>
        /// The outer and inner loops go over the groups of hivCsoportId's parallel set, each paired
        /// with the others. The result is false as soon as one teacher teaches two of them. It
        /// is true when no teacher does.
        /// </summary>
        public Boolean EllenorizCsoportTobbCsoportEgyTanarDisztinkt(Generator g, Int32 hivCsoportId)
        {
            Boolean isSame = false;

            // The Single lookup sits inside the Where lambda, so it runs again for every group
            // tested; the groups it yields include the requested group itself.
            foreach (Csoport tmpcs in g.Csoportok
                                      .Where(x => x.DisztinktCsopID == g.Csoportok.Single(y => y.HivID == hivCsoportId).DisztinktCsopID))
            {
                // Excluding the same HivID keeps one teacher's several lessons within a single
                // group from counting, and each pair of groups is visited in both orders.
                foreach (Csoport tmpcs2 in g.Csoportok
                    .Where(x => x.DisztinktCsopID == tmpcs.DisztinktCsopID && x.HivID != tmpcs.HivID))
                {
                    foreach (Tanora t in g.Tanorak.Where(x => x.HivCsoportID == tmpcs.HivID))
                    {
                        // Teachers are matched by HivPedagogusID.
                        if (g.Tanorak.Where(x => x.HivCsoportID == tmpcs2.HivID && x.HivPedagogusID == t.HivPedagogusID).Count() > 0)
                            isSame = true;
                        // Each break leaves one loop level, so the first shared teacher exits all
                        // three loops.
                        if (isSame) break;
                    }
                    if (isSame) break;
                }
                if (isSame) break;
            }

            if (isSame) return false;
            return true;
        }

        /// <summary>
        /// Only lessons with Oraszam above zero are reset; tables of zero-hour lessons keep their
        /// values, and nothing here sets any priority above zero.
        /// </summary>
        private Generator FastForwardEmpty(Generator Model)
        {
            foreach (Tanora t in Model.Tanorak.Where(x => x.Oraszam > 0))
            {
                foreach (OrarendiTabla ot in Model.OrarendiTablak
                    .Where(x => x.EntitasTipus == 0 && x.HivEntitasID == t.HivID))
                {
                    ot.Prioritas = 0;
                    ot.ExtraPrioritas = 0;
                }
            }

            return Model;
        }
    }
}
