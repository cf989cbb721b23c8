/*
 * Picks the starting slot (day, hour, week pattern) for placing a lesson, using a timetable
 * generator's tables. Both methods read the lesson's own table: the one in kimenet.OrarendiTablak
 * with EntitasTipus Tanora and HivEntitasID equal to tanora.HivID, whose slots carry a status.
 * They walk the slots of a separate priority table from the highest OraHelyPrioritas down.
 * GetNapOraHetirendEgyDupla looks for two consecutive hours on one day, and GetNapOraHetirendEgy
 * for a single hour. The optional already list lets a caller exclude slots it has taken; both
 * methods consider only week pattern 0 and throw a plain Exception when nothing qualifies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using OrarendGenerator.Enums;

namespace OrarendGenerator.Classes
{
    public partial class OrarendGeneratorHelper : IDisposable
    {
        /// <summary>
        /// Finds the first hour of a double period by running eight tiers in turn, each a full pass
        /// over the priority table: mandatory then mandatory, mandatory then possible, then
        /// possible and restricted 1 to 5 as the first hour, with OrahelyStatuszCompare judging the
        /// second. A pair found in an earlier tier wins over any later pair, whatever its priority.
        /// Example: priority slots 2/1 with priority 9 and 1/3 with priority 5; lesson slots 2/1
        /// mandatory, 2/2 possible, 1/3 and 1/4 mandatory. Tier one rejects 2/1, because 2/2 is not
        /// mandatory, and returns (1, 3, 0). When every tier fails, the method throws.
        /// </summary>
        private Tuple<int, int, int> GetNapOraHetirendEgyDupla(Generator kimenet, Tanora tanora, OrarendiTabla tablaPrioritas, List<Tuple<int, int, int>> already = null)
        {
            // Nap, Ora and Hetirend start at the institution's first day and hour, but every
            // candidate that matches overwrites them before any return.
            int Nap = kimenet.Intezmeny.LegelsoNap;
            int Ora = kimenet.Intezmeny.LegelsoOra;
            int Hetirend = 0;

            // Siker is set only by the status check on the second hour, and a return follows at
            // once whenever it becomes true.
            bool Siker = false;

            // Kötelező-Kötelező
            foreach (OraHely oraHelyPrioritas in tablaPrioritas.OraHelyek.Where(x => x.Hetirend == 0).OrderByDescending(x => x.OraHelyPrioritas))
            {
                // A slot is skipped when any entry of already, duplicates included, has its day,
                // hour and week pattern. Only the candidate first hour is compared; the following
                // hour Ora + 1 is not looked up in already.
                bool Hasznalatban = false;
                if (already != null)
                    foreach (Tuple<int, int, int> kesz in already)
                    {
                        if (oraHelyPrioritas.Nap == kesz.Item1 && oraHelyPrioritas.Ora == kesz.Item2 && oraHelyPrioritas.Hetirend == kesz.Item3)
                            Hasznalatban = true;
                    }
                if (Hasznalatban)
                    continue;

                // The lesson's table is looked up again on every pass with Single, which throws if
                // kimenet holds no table, or more than one, for this tanora. Only its week pattern
                // 0 slots with the tier's first-hour status are considered.
                foreach (OraHely ohTanora in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                    .Single().OraHelyek.Where(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra))
                {
                    // A priority slot and a lesson slot must agree on day, hour and week pattern.
                    // The lesson slot's status decides which tier accepts the pair; the priority
                    // slot only decides the order of trying.
                    if (oraHelyPrioritas.Nap == ohTanora.Nap
                        && oraHelyPrioritas.Ora == ohTanora.Ora
                        && oraHelyPrioritas.Hetirend == ohTanora.Hetirend)
                    {
                        // The candidate is stored before the second hour is checked, because the
                        // Ora + 1 lookups below read these variables.
                        Nap = ohTanora.Nap;
                        Ora = ohTanora.Ora;
                        Hetirend = ohTanora.Hetirend;

                        // The second hour must exist at Ora + 1 on the same day and week pattern
                        // in the lesson table. A slot with no successor, such as a day's last
                        // hour, is passed over.
                        if (kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Any())
                        {
                            // Single throws if the lesson table holds more than one slot for that
                            // day, hour and week pattern.
                            OraHely ohKetOrasTanoraHivatkozas = kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Single();

                            // In this tier only a mandatory second hour is accepted.
                            Siker = ohKetOrasTanoraHivatkozas.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra;

                            // Returning here ends the whole search, so later and lower tiers are
                            // never tried once a pair is found.
                            if (Siker)
                                return Tuple.Create(Nap, Ora, Hetirend);
                        }
                    }
                }
            }

            // Kötelező-Lehetséges
            foreach (OraHely oraHelyPrioritas in tablaPrioritas.OraHelyek.Where(x => x.Hetirend == 0).OrderByDescending(x => x.OraHelyPrioritas))
            {
                bool Hasznalatban = false;
                if (already != null)
                    foreach (Tuple<int, int, int> kesz in already)
                    {
                        if (oraHelyPrioritas.Nap == kesz.Item1 && oraHelyPrioritas.Ora == kesz.Item2 && oraHelyPrioritas.Hetirend == kesz.Item3)
                            Hasznalatban = true;
                    }
                if (Hasznalatban)
                    continue;

                foreach (OraHely ohTanora in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                    .Single().OraHelyek.Where(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra))
                {
                    if (oraHelyPrioritas.Nap == ohTanora.Nap
                        && oraHelyPrioritas.Ora == ohTanora.Ora
                        && oraHelyPrioritas.Hetirend == ohTanora.Hetirend)
                    {
                        Nap = ohTanora.Nap;
                        Ora = ohTanora.Ora;
                        Hetirend = ohTanora.Hetirend;

                        if (kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Any())
                        {
                            OraHely ohKetOrasTanoraHivatkozas = kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Single();

                            // Here the first hour is mandatory and the second must be exactly
                            // possible. A mandatory second hour was already accepted by the
                            // previous tier.
                            Siker = ohKetOrasTanoraHivatkozas.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;

                            if (Siker)
                                return Tuple.Create(Nap, Ora, Hetirend);
                        }
                    }
                }
            }

            // Lehetséges-Lehetséges
            foreach (OraHely oraHelyPrioritas in tablaPrioritas.OraHelyek.Where(x => x.Hetirend == 0).OrderByDescending(x => x.OraHelyPrioritas))
            {
                bool Hasznalatban = false;
                if (already != null)
                    foreach (Tuple<int, int, int> kesz in already)
                    {
                        if (oraHelyPrioritas.Nap == kesz.Item1 && oraHelyPrioritas.Ora == kesz.Item2 && oraHelyPrioritas.Hetirend == kesz.Item3)
                            Hasznalatban = true;
                    }
                if (Hasznalatban)
                    continue;

                // From this tier on, the first hour's status is possible, then restricted 1 to 5
                // in the tiers below. Each tier widens the set of accepted first hours.
                foreach (OraHely ohTanora in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                    .Single().OraHelyek.Where(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra))
                {
                    if (oraHelyPrioritas.Nap == ohTanora.Nap
                        && oraHelyPrioritas.Ora == ohTanora.Ora
                        && oraHelyPrioritas.Hetirend == ohTanora.Hetirend)
                    {
                        Nap = ohTanora.Nap;
                        Ora = ohTanora.Ora;
                        Hetirend = ohTanora.Hetirend;

                        if (kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Any())
                        {
                            OraHely ohKetOrasTanoraHivatkozas = kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Single();

                            // The pair is accepted when OrahelyStatuszCompare, given the second
                            // hour's status and then the first's, returns the first hour's status.
                            // Unlike the two tiers above, no second-hour status is named here.
                            Siker = OrahelyStatuszCompare(ohKetOrasTanoraHivatkozas.OraHelyStatusz, ohTanora.OraHelyStatusz) == ohTanora.OraHelyStatusz;

                            if (Siker)
                                return Tuple.Create(Nap, Ora, Hetirend);
                        }
                    }
                }
            }

            // Lehetséges-Korlátozott 1.
            foreach (OraHely oraHelyPrioritas in tablaPrioritas.OraHelyek.Where(x => x.Hetirend == 0).OrderByDescending(x => x.OraHelyPrioritas))
            {
                bool Hasznalatban = false;
                if (already != null)
                    foreach (Tuple<int, int, int> kesz in already)
                    {
                        if (oraHelyPrioritas.Nap == kesz.Item1 && oraHelyPrioritas.Ora == kesz.Item2 && oraHelyPrioritas.Hetirend == kesz.Item3)
                            Hasznalatban = true;
                    }
                if (Hasznalatban)
                    continue;

                // Same scheme as the previous tier, with restricted 1 as the first hour's status.
                foreach (OraHely ohTanora in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                    .Single().OraHelyek.Where(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1))
                {
                    if (oraHelyPrioritas.Nap == ohTanora.Nap
                        && oraHelyPrioritas.Ora == ohTanora.Ora
                        && oraHelyPrioritas.Hetirend == ohTanora.Hetirend)
                    {
                        Nap = ohTanora.Nap;
                        Ora = ohTanora.Ora;
                        Hetirend = ohTanora.Hetirend;

                        if (kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Any())
                        {
                            OraHely ohKetOrasTanoraHivatkozas = kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Single();

                            // The same comparison decides the second hour, now measured against
                            // restricted 1.
                            Siker = OrahelyStatuszCompare(ohKetOrasTanoraHivatkozas.OraHelyStatusz, ohTanora.OraHelyStatusz) == ohTanora.OraHelyStatusz;

                            if (Siker)
                                return Tuple.Create(Nap, Ora, Hetirend);
                        }
                    }
                }
            }


            // Lehetséges-Korlátozott 2.
            foreach (OraHely oraHelyPrioritas in tablaPrioritas.OraHelyek.Where(x => x.Hetirend == 0).OrderByDescending(x => x.OraHelyPrioritas))
            {
                bool Hasznalatban = false;
                if (already != null)
                    foreach (Tuple<int, int, int> kesz in already)
                    {
                        if (oraHelyPrioritas.Nap == kesz.Item1 && oraHelyPrioritas.Ora == kesz.Item2 && oraHelyPrioritas.Hetirend == kesz.Item3)
                            Hasznalatban = true;
                    }
                if (Hasznalatban)
                    continue;

                // Restricted 2 as the first hour's status; otherwise identical to the tier above.
                foreach (OraHely ohTanora in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                    .Single().OraHelyek.Where(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2))
                {
                    if (oraHelyPrioritas.Nap == ohTanora.Nap
                        && oraHelyPrioritas.Ora == ohTanora.Ora
                        && oraHelyPrioritas.Hetirend == ohTanora.Hetirend)
                    {
                        Nap = ohTanora.Nap;
                        Ora = ohTanora.Ora;
                        Hetirend = ohTanora.Hetirend;

                        if (kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Any())
                        {
                            OraHely ohKetOrasTanoraHivatkozas = kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Single();

                            Siker = OrahelyStatuszCompare(ohKetOrasTanoraHivatkozas.OraHelyStatusz, ohTanora.OraHelyStatusz) == ohTanora.OraHelyStatusz;

                            if (Siker)
                                return Tuple.Create(Nap, Ora, Hetirend);
                        }
                    }
                }
            }

            // Lehetséges-Korlátozott 3.
            foreach (OraHely oraHelyPrioritas in tablaPrioritas.OraHelyek.Where(x => x.Hetirend == 0).OrderByDescending(x => x.OraHelyPrioritas))
            {
                bool Hasznalatban = false;
                if (already != null)
                    foreach (Tuple<int, int, int> kesz in already)
                    {
                        if (oraHelyPrioritas.Nap == kesz.Item1 && oraHelyPrioritas.Ora == kesz.Item2 && oraHelyPrioritas.Hetirend == kesz.Item3)
                            Hasznalatban = true;
                    }
                if (Hasznalatban)
                    continue;

                // Restricted 3 as the first hour's status.
                foreach (OraHely ohTanora in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                    .Single().OraHelyek.Where(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3))
                {
                    if (oraHelyPrioritas.Nap == ohTanora.Nap
                        && oraHelyPrioritas.Ora == ohTanora.Ora
                        && oraHelyPrioritas.Hetirend == ohTanora.Hetirend)
                    {
                        Nap = ohTanora.Nap;
                        Ora = ohTanora.Ora;
                        Hetirend = ohTanora.Hetirend;

                        if (kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Any())
                        {
                            OraHely ohKetOrasTanoraHivatkozas = kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Single();

                            Siker = OrahelyStatuszCompare(ohKetOrasTanoraHivatkozas.OraHelyStatusz, ohTanora.OraHelyStatusz) == ohTanora.OraHelyStatusz;

                            if (Siker)
                                return Tuple.Create(Nap, Ora, Hetirend);
                        }
                    }
                }
            }

            // Lehetséges-Korlátozott 4.
            foreach (OraHely oraHelyPrioritas in tablaPrioritas.OraHelyek.Where(x => x.Hetirend == 0).OrderByDescending(x => x.OraHelyPrioritas))
            {
                bool Hasznalatban = false;
                if (already != null)
                    foreach (Tuple<int, int, int> kesz in already)
                    {
                        if (oraHelyPrioritas.Nap == kesz.Item1 && oraHelyPrioritas.Ora == kesz.Item2 && oraHelyPrioritas.Hetirend == kesz.Item3)
                            Hasznalatban = true;
                    }
                if (Hasznalatban)
                    continue;

                // Restricted 4 as the first hour's status.
                foreach (OraHely ohTanora in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                    .Single().OraHelyek.Where(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4))
                {
                    if (oraHelyPrioritas.Nap == ohTanora.Nap
                        && oraHelyPrioritas.Ora == ohTanora.Ora
                        && oraHelyPrioritas.Hetirend == ohTanora.Hetirend)
                    {
                        Nap = ohTanora.Nap;
                        Ora = ohTanora.Ora;
                        Hetirend = ohTanora.Hetirend;

                        if (kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Any())
                        {
                            OraHely ohKetOrasTanoraHivatkozas = kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Single();

                            Siker = OrahelyStatuszCompare(ohKetOrasTanoraHivatkozas.OraHelyStatusz, ohTanora.OraHelyStatusz) == ohTanora.OraHelyStatusz;

                            if (Siker)
                                return Tuple.Create(Nap, Ora, Hetirend);
                        }
                    }
                }
            }

            // Lehetséges-Korlátozott 5.
            foreach (OraHely oraHelyPrioritas in tablaPrioritas.OraHelyek.Where(x => x.Hetirend == 0).OrderByDescending(x => x.OraHelyPrioritas))
            {
                bool Hasznalatban = false;
                if (already != null)
                    foreach (Tuple<int, int, int> kesz in already)
                    {
                        if (oraHelyPrioritas.Nap == kesz.Item1 && oraHelyPrioritas.Ora == kesz.Item2 && oraHelyPrioritas.Hetirend == kesz.Item3)
                            Hasznalatban = true;
                    }
                if (Hasznalatban)
                    continue;

                // The last tier, with restricted 5 as the first hour's status. If it finds no
                // pair, control falls through to the exception after the loops.
                foreach (OraHely ohTanora in kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                    .Single().OraHelyek.Where(x => x.Hetirend == 0 && x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5))
                {
                    if (oraHelyPrioritas.Nap == ohTanora.Nap
                        && oraHelyPrioritas.Ora == ohTanora.Ora
                        && oraHelyPrioritas.Hetirend == ohTanora.Hetirend)
                    {
                        Nap = ohTanora.Nap;
                        Ora = ohTanora.Ora;
                        Hetirend = ohTanora.Hetirend;

                        if (kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Any())
                        {
                            OraHely ohKetOrasTanoraHivatkozas = kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                            .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora + 1 && x.Hetirend == Hetirend).Single();

                            // As in the other restricted tiers, acceptance depends only on the
                            // OrahelyStatuszCompare result being the first hour's own status.
                            Siker = OrahelyStatuszCompare(ohKetOrasTanoraHivatkozas.OraHelyStatusz, ohTanora.OraHelyStatusz) == ohTanora.OraHelyStatusz;

                            if (Siker)
                                return Tuple.Create(Nap, Ora, Hetirend);
                        }
                    }
                }
            }

            // Nincs legelső elem amivel párosítani lehetne az elemet, TEHÁT EGY ÓRA SEM LESZ BERAKVA
            if (!Siker)
                throw new Exception();

            return Tuple.Create(Nap, Ora, Hetirend);
        }

        /// <summary>
        /// Returns (Nap, Ora, Hetirend) for a single period: the week pattern 0 slot of the lesson
        /// table with the strongest status, mandatory first, then possible, then restricted 1 to
        /// 5, taken in the order of the priority table. Slots listed in already are skipped. It
        /// throws when no slot is left.
        /// </summary>
        private Tuple<int, int, int> GetNapOraHetirendEgy(Generator kimenet, Tanora tanora, OrarendiTabla tablaPrioritas, List<Tuple<int, int, int>> already = null)
        {
            // The array order is the tier order. Every status is tried across the whole priority
            // table before the next one, so a low-priority mandatory slot beats a high-priority
            // possible slot.
            OrarendSzerkesztoOraHelyStatusz[] sorrend = { OrarendSzerkesztoOraHelyStatusz.KotelezoOra, OrarendSzerkesztoOraHelyStatusz.LehetsegesOra,
                OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1, OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2,
                OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3, OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4,
                OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5 };
            // The lesson's week pattern 0 slots are fetched once, before the loops. Single throws
            // unless exactly one lesson table matches tanora.HivID.
            List<OraHely> tanoraHelyek = kimenet.OrarendiTablak.Where(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID)
                .Single().OraHelyek.Where(x => x.Hetirend == 0).ToList();
            foreach (OrarendSzerkesztoOraHelyStatusz statusz in sorrend)
            {
                // Within one status, priority slots are tried from the highest OraHelyPrioritas
                // down. Ties keep the table's order, since OrderByDescending is stable.
                foreach (OraHely oraHelyPrioritas in tablaPrioritas.OraHelyek.Where(x => x.Hetirend == 0).OrderByDescending(x => x.OraHelyPrioritas))
                {
                    // A slot is skipped when any entry of already has the same day, hour and week
                    // pattern.
                    if (already != null && already.Any(x => x.Item1 == oraHelyPrioritas.Nap && x.Item2 == oraHelyPrioritas.Ora && x.Item3 == oraHelyPrioritas.Hetirend))
                        continue;
                    // Only day, hour and status are compared, because both sides hold only week
                    // pattern 0 slots; this is why the result's week pattern is the literal 0.
                    // Example: with already holding (1, 3, 0), a mandatory lesson slot 1/3 is
                    // skipped, and a lower-priority mandatory slot 2/5 is returned as (2, 5, 0).
                    if (tanoraHelyek.Any(x => x.Nap == oraHelyPrioritas.Nap && x.Ora == oraHelyPrioritas.Ora && x.OraHelyStatusz == statusz))
                        return Tuple.Create(oraHelyPrioritas.Nap, oraHelyPrioritas.Ora, 0);
                }
            }
            // Reached when no status in the array matched any priority slot not in already. This
            // includes the case where either table has no week pattern 0 slots.
            throw new Exception();
        }
    }
}
