/*
 * Keeps the placement status of a lesson's timetable slots up to date. Slot statuses form a
 * ladder: possible (or mandatory), then restricted levels 1 to 5, then impossible, with final
 * placed and final empty marks outside the ladder. OrahelyStatuszCompare moves a running status
 * toward the more restrictive of two statuses, and OrahelyStatuszCompareNegate moves it toward the
 * less restrictive one. TanoraOrahelyFrissites uses these folds to narrow each slot of a lesson by
 * its teacher, room, group and class tables. OraHelyBetetele places a lesson into one slot of a
 * week rotation and closes the overlapping slots of the other rotations. All changes are made in
 * place on the OraHely objects held by the Model's tables.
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
        /// Marks the slot at day Nap, hour Ora and rotation Hetirend as placed when Vegleges is
        /// true, and as finally empty otherwise. It also sets the slot's room when TeremId is
        /// positive. Rotation 0 and the numbered rotations share the same day and hour, so placing
        /// into one side closes the other side first. The same sequence comes back with its OraHely
        /// objects changed, so the changes are also visible through the argument.
        /// </summary>
        private IEnumerable<OraHely> OraHelyBetetele(IEnumerable<OraHely> Orahelyek, int Nap, int Ora, int Hetirend, int MaxHetirend, bool Vegleges, Generator Model, string EntityName, int EntityId = 0, int TeremId = 0)
        {
            // A numbered rotation closes the rotation-0 slot of this day and hour. Single throws
            // unless exactly one such slot exists.
            if (Hetirend > 0)
            {
                Orahelyek.Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == 0).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;

            }
            else
            {
                // With one rotation or fewer there is nothing to close, and the loop is skipped.
                if (Model.Hetirendek.Count() > 1)
                {
                    // Example: with rotations 0, 1 and 2, placing into rotation 0 on day 2, hour 3
                    // marks the rotation-1 and rotation-2 slots of day 2, hour 3 as finally empty.
                    // Single throws if either slot is missing.
                    foreach (var hr in Model.Hetirendek.Where(x => x.Szam != 0))
                    {
                        Orahelyek.Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == hr.Szam).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                    }
                }
            }
            // The target slot is set after the closing step, so its mark below is the one that
            // stands. Single throws unless exactly one slot matches the day, hour and rotation.
            OraHely h = Orahelyek.Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == Hetirend).Single();

            // A TeremId of 0 or less keeps whatever room the slot already had.
            if (TeremId > 0)
                h.HivTeremID = TeremId;
            // A non-final placement gives the target the same finally-empty mark that the
            // overlapping slots received.
            if (Vegleges)
                h.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
            else
                h.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
            return Orahelyek;
        }

        /// <summary>
        /// Returns the more restrictive of the constraint Ellenorzes and the running status
        /// Statusz. The ladder runs LehetsegesOra or KotelezoOra, then KorlatozottanLehetsegesOra1
        /// to 5, then NemLehetsegesOra. Ellenorzes replaces Statusz only when it lies strictly
        /// higher on the ladder. Example: Statusz at level 2 with Ellenorzes at level 4 gives level
        /// 4, while Statusz at level 4 with Ellenorzes at level 2 stays at level 4. A final Statusz
        /// matches no branch and is returned unchanged.
        /// </summary>
        public OrarendSzerkesztoOraHelyStatusz OrahelyStatuszCompare(OrarendSzerkesztoOraHelyStatusz Ellenorzes, OrarendSzerkesztoOraHelyStatusz Statusz)
        {
            // Impossible is the top of the ladder, so no constraint can relax it.
            if (Statusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                return Statusz;
            else
            {
                // A constraint slot that is already final, placed or empty, blocks this slot
                // completely.
                if (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra || Ellenorzes == OrarendSzerkesztoOraHelyStatusz.VeglegesOra)
                    Ellenorzes = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;

                // A mandatory running status yields to any restricted or impossible constraint. A
                // possible or mandatory constraint leaves it mandatory, so a mandatory constraint
                // never restricts anything here.
                if (
                    (
                    (Statusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra) && (
                    (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1)
                    ||
                    (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2)
                    ||
                    (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3)
                    ||
                    (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                    ||
                    (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                    || (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                    )
                    )
                    ==
                    true)
                    return Ellenorzes;
                else
                    if (
                        (
                        (Statusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra) && (
                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1)
                        ||
                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2)
                        ||
                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3)
                        ||
                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                        ||
                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                        || (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                        )
                        )
                        ==
                        true)
                        return Ellenorzes;
                    else
                        if (
                            (
                            (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1)
                            &&
                            (
                            (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2)
                            ||
                            (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3)
                            ||
                            (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                            ||
                            (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                            || (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                            )
                            )
                            ==
                            true)
                            return Ellenorzes;
                        else
                            if (
                                (
                                (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2)
                                &&
                                (
                                (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3)
                                ||
                                (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                                ||
                                (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                                || (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                                )
                                )
                                ==
                                true)
                                return Ellenorzes;
                            else
                                if (
                                    (
                                    (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3)
                                    &&
                                    (
                                    (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                                    ||
                                    (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                                    || (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                                    )
                                    )
                                    ==
                                    true)
                                    return Ellenorzes;
                                else
                                    if (
                                        (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                                        &&
                                        (
                                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                                        || (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                                        )
                                        )
                                        return Ellenorzes;
                                    else
                                        if (
                                            (
                                            (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                                            &&
                                            (
                                            (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)))
                                            )
                                            return Ellenorzes;
                                        else
                                            return Statusz;
            }
        }

        /// <summary>
        /// Mirrors OrahelyStatuszCompare: it returns the less restrictive status and takes
        /// Ellenorzes only when it lies strictly lower than Statusz. Only LehetsegesOra, the five
        /// restricted levels and NemLehetsegesOra can win. A mandatory or final Ellenorzes never
        /// replaces Statusz. Example: Statusz NemLehetsegesOra with Ellenorzes at level 3 gives
        /// level 3, while Statusz at level 2 with Ellenorzes at level 4 stays at level 2.
        /// </summary>
        public OrarendSzerkesztoOraHelyStatusz OrahelyStatuszCompareNegate(OrarendSzerkesztoOraHelyStatusz Ellenorzes, OrarendSzerkesztoOraHelyStatusz Statusz)
        {
            // Possible is the bottom of this ladder, so it cannot be lowered and is returned at
            // once.
            if (Statusz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra)
                return Statusz;
            else
            {
                // The branches go from the highest restricted level downward. Each accepts
                // Ellenorzes when Statusz sits above it, and otherwise falls through to return
                // Statusz.
                if ((Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                    &&
                    (Statusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra))
                    return Ellenorzes;
                else
                    if (
                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                    &&
                        ((Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra))
                        )
                    return Ellenorzes;
                else
                    if (
                        (
                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3)
                    &&
                        (
                        (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                        )
                        )
                        == true)
                    return Ellenorzes;
                else
                    if (
                        (
                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2)
                    &&
                        (
                        (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                        )
                        )
                        == true)
                    return Ellenorzes;
                else
                    if (
                        (
                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1)
                    &&
                        (
                        (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                        )
                        )
                        == true)
                    return Ellenorzes;
                else
                    if (
                        (
                        (Ellenorzes == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra)
                    &&
                        (
                        (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra1)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5)
                        || (Statusz == OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra)
                        )
                        )
                        == true)
                    return Ellenorzes;
                else
                    return Statusz;
            }
        }

        /// <summary>
        /// For every lesson with hours left, this recomputes each slot of the lesson's table by
        /// folding in the constraints of its teacher, group, class and room tables, and then, with
        /// week rotations, reconciles the week 0 slots. The Model is changed in place and the same
        /// instance is returned.
        /// </summary>
        public Generator TanoraOrahelyFrissites(Generator Model)
        {
            // Lessons whose Oraszam is zero or negative keep their slots untouched.
            foreach (var tanora in Model.Tanorak.Where(x => x.Oraszam > 0))
            {
                // SingleOrDefault throws if the lesson has more than one table. Every
                // slot is recomputed here, and rotation 0 is reconciled again in the
                // second loop.
                var orahelyek = Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID).OraHelyek.Where(w => w.Hetirend >= 0);
                // Each lookup below must find both its table and its slot. SingleOrDefault yields
                // null when nothing matches, and reading OraHelyek or OraHelyStatusz from that
                // null throws. The teacher, room, group and class tables therefore need a slot for
                // every day, hour and rotation the lesson has.
                foreach (var orahely in orahelyek)
                {
                    // Valasz is the running status. Each constraint below can only tighten it,
                    // except for the mandatory promotions that come from class tables.
                    OrarendSzerkesztoOraHelyStatusz Valasz = orahely.OraHelyStatusz;
                    // A mandatory mark on the lesson's own slot is lowered to plain possible.
                    // After this, KotelezoOra can come back only from a class table through the
                    // promotions below.
                    if (orahely.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra)
                        Valasz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;
                    // The teacher is checked twice, at rotation 0 and at the slot's own rotation,
                    // so a restriction in the teacher's rotation-0 slot applies to every rotation
                    // of the lesson. Example: a teacher at level 3 in rotation 0 and level 1 in
                    // rotation 1 turns a possible rotation-1 slot into level 3, because the second
                    // fold cannot lower it.
                    OrarendSzerkesztoOraHelyStatusz OrarendTablaStatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;
                    OrarendTablaStatusz = Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Pedagogus && x.HivEntitasID == tanora.HivPedagogusID).OraHelyek.Where(w => w.Nap == orahely.Nap && w.Ora == orahely.Ora && w.Hetirend == 0).SingleOrDefault().OraHelyStatusz;
                    Valasz = OrahelyStatuszCompare(OrarendTablaStatusz, Valasz);
                    OrarendTablaStatusz = Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Pedagogus && x.HivEntitasID == tanora.HivPedagogusID).OraHelyek.Where(w => w.Nap == orahely.Nap && w.Ora == orahely.Ora && w.Hetirend == orahely.Hetirend).SingleOrDefault().OraHelyStatusz;
                    Valasz = OrahelyStatuszCompare(OrarendTablaStatusz, Valasz);
                    // helSt starts as impossible and is lowered to the least restrictive status
                    // among the lesson's candidate rooms at this day, hour and rotation.
                    OrarendSzerkesztoOraHelyStatusz helSt = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;
                    // The scan stops at the first fully possible room, because nothing lower
                    // exists. With no room IDs, helSt stays impossible and the fold below makes
                    // the slot impossible unless it is already final.
                    foreach (var teremid in tanora.HivTeremIDs)
                    {
                        // A room slot that is mandatory or final does not lower helSt, so such a
                        // room counts as unavailable here.
                        helSt = OrahelyStatuszCompareNegate(Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Terem && x.HivEntitasID == teremid).OraHelyek.SingleOrDefault(w => w.Nap == orahely.Nap && w.Ora == orahely.Ora && w.Hetirend == orahely.Hetirend).OraHelyStatusz, helSt);
                        if (helSt == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra)
                        {
                            break;
                        }
                    }
                    // Example: rooms at level 4 and level 2 give helSt level 2, and a running
                    // level 1 then becomes level 2.
                    Valasz = OrahelyStatuszCompare(helSt, Valasz);
                    // A lesson with a group is checked against the group table and the classes
                    // linked to that group. A lesson without a group is checked only against its
                    // own class table.
                    if (tanora.HivCsoportID > 0)
                    {
                        OrarendTablaStatusz = Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Csoport && x.HivEntitasID == tanora.HivCsoportID).OraHelyek.Where(w => w.Nap == orahely.Nap && w.Ora == orahely.Ora && w.Hetirend == orahely.Hetirend).SingleOrDefault().OraHelyStatusz;
                        Valasz = OrahelyStatuszCompare(OrarendTablaStatusz, Valasz);
                        // FirstOrDefault returns null when the group is missing from
                        // Model.Csoportok, and reading DisztinktCsopID from that null then throws.
                        var csop = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).FirstOrDefault();
                        // A positive DisztinktCsopID brings in every class linked to that distinct
                        // group, in addition to the group's own classes.
                        if (csop.DisztinktCsopID > 0)
                        {
                            foreach (var csoposzt in Model.DisztinktCsoportOsztalyok.Where(x => x.DisztinktCsopID == csop.DisztinktCsopID))
                            {
                                OrarendTablaStatusz = Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly && x.HivEntitasID == csoposzt.OsztalyID).OraHelyek.Where(w => w.Nap == orahely.Nap && w.Ora == orahely.Ora && w.Hetirend == orahely.Hetirend).SingleOrDefault().OraHelyStatusz;
                                // A mandatory class slot promotes a still-possible lesson slot to
                                // mandatory. In every other case the fold keeps Valasz, so a
                                // mandatory class slot never restricts. After a promotion, a later
                                // class at a restricted level still overrides the mandatory mark,
                                // while a later possible class leaves it in place.
                                if (OrarendTablaStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra && Valasz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra)
                                    Valasz = OrarendSzerkesztoOraHelyStatusz.KotelezoOra;
                                else
                                    Valasz = OrahelyStatuszCompare(OrarendTablaStatusz, Valasz);
                            }
                            // The group's own classes are folded in after the distinct group's
                            // classes, using the same promotion rule.
                            foreach (var csoposzt in Model.CsoportOsztalyok.Where(x => x.CsoportID == tanora.HivCsoportID))
                            {
                                OrarendTablaStatusz = Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly && x.HivEntitasID == csoposzt.OsztalyID).OraHelyek.Where(w => w.Nap == orahely.Nap && w.Ora == orahely.Ora && w.Hetirend == orahely.Hetirend).SingleOrDefault().OraHelyStatusz;
                                if (OrarendTablaStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra && Valasz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra)
                                    Valasz = OrarendSzerkesztoOraHelyStatusz.KotelezoOra;
                                else
                                    Valasz = OrahelyStatuszCompare(OrarendTablaStatusz, Valasz);
                            }
                        }
                        else
                        {
                            // Without a distinct group, only the group's own classes are used.
                            foreach (var csoposzt in Model.CsoportOsztalyok.Where(x => x.CsoportID == tanora.HivCsoportID))
                            {
                                OrarendTablaStatusz = Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly && x.HivEntitasID == csoposzt.OsztalyID).OraHelyek.Where(w => w.Nap == orahely.Nap && w.Ora == orahely.Ora && w.Hetirend == orahely.Hetirend).SingleOrDefault().OraHelyStatusz;
                                if (OrarendTablaStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra && Valasz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra)
                                    Valasz = OrarendSzerkesztoOraHelyStatusz.KotelezoOra;
                                else
                                    Valasz = OrahelyStatuszCompare(OrarendTablaStatusz, Valasz);
                            }

                        }
                    }
                    else
                    {
                        // A lesson without a group is checked against its single class, with the
                        // same mandatory promotion.
                        OrarendTablaStatusz = Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly && x.HivEntitasID == tanora.HivOsztalyID).OraHelyek.Where(w => w.Nap == orahely.Nap && w.Ora == orahely.Ora && w.Hetirend == orahely.Hetirend).SingleOrDefault().OraHelyStatusz;
                        if (OrarendTablaStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra && Valasz == OrarendSzerkesztoOraHelyStatusz.LehetsegesOra)
                            Valasz = OrarendSzerkesztoOraHelyStatusz.KotelezoOra;
                        else
                            Valasz = OrahelyStatuszCompare(OrarendTablaStatusz, Valasz);
                    }
                    // The combined status replaces the lesson's slot before the next slot is
                    // read. Later refreshes of the same lesson therefore start from these updated
                    // values.
                    orahely.OraHelyStatusz = Valasz;
                }
                // This second pass visits rotation-0 slots only. The rotation count is tested
                // inside the filter, so with one rotation or fewer no slot is visited. It runs
                // after every slot of this lesson has been rewritten, so it sees the combined
                // statuses.
                foreach (var orahely in Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID).OraHelyek.Where(w => w.Hetirend == 0 && Model.Hetirendek.Count() > 1))
                {
                    // src starts from the slot's own status and is written back unchanged unless a
                    // branch below replaces it.
                    var src = orahely.OraHelyStatusz;
                    // hetirend0 is read from this table's slot at the same day and hour with
                    // rotation 0, which is the slot being visited. Single throws if that slot
                    // appears more than once.
                    var hetirend0 = Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID).OraHelyek.Single(w => w.Nap == orahely.Nap && w.Ora == orahely.Ora && w.Hetirend == 0).OraHelyStatusz;
                    // Single throws unless this table has exactly one rotation-1 slot at the same
                    // day and hour, so lessons in models with several rotations need rotation 1
                    // present.
                    var hetirend1 = Model.OrarendiTablak.SingleOrDefault(x => x.EntitasTipus == (int)OrarendTipusEnum.Tanora && x.HivEntitasID == tanora.HivID).OraHelyek.Single(w => w.Nap == orahely.Nap && w.Ora == orahely.Ora && w.Hetirend == 1).OraHelyStatusz;
                    // Final marks, placed or empty, are never overwritten in this pass.
                    if (
                        src == OrarendSzerkesztoOraHelyStatusz.VeglegesOra
                        ||
                        src == OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra
                    )
                    {

                    }
                    else
                    {
                        // When rotation 1 is already placed at this day and hour, src is left as
                        // it is. Otherwise a final rotation-0 status becomes finally empty, and
                        // any other status is taken from hetirend0.
                        if (hetirend1 == OrarendSzerkesztoOraHelyStatusz.VeglegesOra)
                        { }
                        else
                        if (hetirend0 == OrarendSzerkesztoOraHelyStatusz.VeglegesOra
                            ||
                            hetirend0 == OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra
                        )
                            src = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;

                        else
                            src = hetirend0;
                    }
                    // The write is unconditional. In the branches that do nothing, src still holds
                    // the slot's own status, so that value is kept.
                    orahely.OraHelyStatusz = src;
                }
            }
            return Model;
        }
    }
}
