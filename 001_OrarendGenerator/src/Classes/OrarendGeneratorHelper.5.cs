/*
 * Places a lesson into one time slot of the shared Generator model and takes it back out, changing
 * slot statuses in place and returning the same model. Each timetable in OrarendiTablak is found
 * by an entity ID plus an EntitasTipus code paired with it: 0 or 1 with the lesson, 2 with a
 * teacher, 3 with a subject, 4 with a group, 5 with a class and 6 with a room. TanoraAdatokBetetel
 * lowers the lesson's remaining count and marks the slot in each table the lesson touches through
 * OraHelyBetetele. It then rewrites neighbouring statuses from the lesson's flags and switches the
 * lesson table to type 1 once the count is used up. TanoraAdatokKivetel takes the same Nap, Ora
 * and Hetirend, resets those slots to LehetsegesOra and reads the room back from the lesson's own
 * slot. Lookups mostly use Single, which throws when a table or slot is missing or duplicated.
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
        /// Places lesson hivTanoraID at Nap, Ora and Hetirend in room TeremId. The order of steps
        /// matters: the count is lowered first, then the slot is marked in every related table, and
        /// only then are follow-up statuses written, some of which overwrite those marks.
        /// </summary>
        private Generator TanoraAdatokBetetel(Generator Model, int hivTanoraID, int Nap, int Ora, int Hetirend, int TeremId)
        {
            // Single requires exactly one lesson with this ID; the object lives in Model, so the
            // Oraszam change below stays with the model.
            Tanora tanora = Model.Tanorak.Where(x => x.HivID == hivTanoraID).Single();
            IEnumerable<OraHely> tmpOrarendiTabla = new List<OraHely>();

            int HetirendAzonosito = 0;
            // Oraszam is lowered by 1 when Hetirend is 0, otherwise by 1/(Hetirendek count - 1).
            // With three Hetirendek entries each step is 0.5, so a count of 1 is used up by two
            // such placements. Oraszam must be a double for this compound assignment to compile.
            tanora.Oraszam -= Hetirend == 0 ? 1 : 1d / ((double)(Model.Hetirendek.Count() - 1));

            // Absorbs rounding leftovers and overshoot: with four Hetirendek entries each step is
            // 1/3, and three steps from 1 need not land exactly on 0; a whole placement on 0.5
            // gives -0.5. Both end as 0.
            if (tanora.Oraszam < 0.25) tanora.Oraszam = 0;
            // The exact comparison works because the clamp above writes a literal 0; this flag
            // picks the finishing branch below and the switch to type 1 at the end.
            bool Lehetovege = tanora.Oraszam == 0;

            // With Hetirend 0 HetirendAzonosito stays 0; otherwise it comes from the lesson's
            // class when it has one, else from its group, and Single requires that class or group
            // to exist. The value goes to every OraHelyBetetele call below.
            if (Hetirend != 0)
            {
                if (tanora.HivOsztalyID > 0)
                {
                    HetirendAzonosito = Model.Osztalyok.Where(x => x.HivID == tanora.HivOsztalyID).Single().Hetirend;
                }
                else
                {
                    HetirendAzonosito = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single().Hetirend;
                }
            }

            // A class lesson marks only its class table here; a lesson without a class goes
            // through its group tables and the classes linked to the group.
            if (tanora.HivOsztalyID > 0)
            {
                tmpOrarendiTabla = Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivOsztalyID && x.EntitasTipus == 5).Single().OraHelyek;
                tmpOrarendiTabla = OraHelyBetetele(tmpOrarendiTabla, Nap, Ora, Hetirend, HetirendAzonosito, true, Model, "", tanora.HivOsztalyID);
            }
            else
            {
                // This table is the input for the plain group case further down; in the split case
                // it is replaced at once, but Single still requires the lesson's own group to have
                // exactly one table.
                tmpOrarendiTabla = Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivCsoportID && x.EntitasTipus == 4).Single().OraHelyek;
                // A group with OriginalHivCsoportID set blocks the slot for that source group and
                // for the groups used by every lesson sharing the source, skipping lessons whose
                // group is the source itself.
                if (tanora.OriginalHivCsoportID > 0)
                {
                    tmpOrarendiTabla = Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.OriginalHivCsoportID && x.EntitasTipus == 4).Single().OraHelyek;
                    tmpOrarendiTabla = OraHelyBetetele(tmpOrarendiTabla, Nap, Ora, Hetirend, HetirendAzonosito, true, Model, "", tanora.OriginalHivCsoportID);

                    // The loop runs per lesson, not per group, so a group used by several such
                    // lessons is marked once for each; the current lesson is included when its
                    // group differs from the source.
                    foreach (var InTanora in Model.Tanorak.Where(x => x.OriginalHivCsoportID == tanora.OriginalHivCsoportID && x.HivCsoportID != tanora.OriginalHivCsoportID))
                    {
                        tmpOrarendiTabla = Model.OrarendiTablak.Where(x => x.HivEntitasID == InTanora.HivCsoportID && x.EntitasTipus == 4).Single().OraHelyek;
                        tmpOrarendiTabla = OraHelyBetetele(tmpOrarendiTabla, Nap, Ora, Hetirend, HetirendAzonosito, true, Model, "", InTanora.HivCsoportID);
                    }
                }
                else
                {
                    tmpOrarendiTabla = OraHelyBetetele(tmpOrarendiTabla, Nap, Ora, Hetirend, HetirendAzonosito, true, Model, "", tanora.HivCsoportID);
                }

                var csop = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).FirstOrDefault();

                // Groups in a parallel set propagate the slot to the classes linked to the set.
                // Other groups use their own class links. No class is touched when the group is not
                // found.
                foreach (var item in Model.DisztinktCsoportOsztalyok.Where(x => csop != null && csop.DisztinktCsopID > 0 && x.DisztinktCsopID == csop.DisztinktCsopID))
                {
                    // Single requires every class linked to the parallel set to have exactly one
                    // class table.
                    tmpOrarendiTabla = Model.OrarendiTablak.Where(x => x.HivEntitasID == item.OsztalyID && x.EntitasTipus == 5).Single().OraHelyek;
                    tmpOrarendiTabla = OraHelyBetetele(tmpOrarendiTabla, Nap, Ora, Hetirend, HetirendAzonosito, true, Model, "", item.OsztalyID);
                }

                // DisztinktCsopID is either 0 or above 0 for a found group, so at most one of
                // these two loops does any work.
                foreach (var item in Model.CsoportOsztalyok.Where(x => csop != null && csop.DisztinktCsopID == 0 && x.CsoportID == tanora.HivCsoportID))
                {
                    tmpOrarendiTabla = Model.OrarendiTablak.Where(x => x.HivEntitasID == item.OsztalyID && x.EntitasTipus == 5).Single().OraHelyek;
                    tmpOrarendiTabla = OraHelyBetetele(tmpOrarendiTabla, Nap, Ora, Hetirend, HetirendAzonosito, true, Model, "", item.OsztalyID);
                }
            }


            // The teacher's table is marked for every lesson, class or group.
            tmpOrarendiTabla = Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivPedagogusID && x.EntitasTipus == 2).Single().OraHelyek;
            tmpOrarendiTabla = OraHelyBetetele(tmpOrarendiTabla, Nap, Ora, Hetirend, HetirendAzonosito, true, Model, "", tanora.HivPedagogusID);

            // A room without TobbOra gets the slot marked like the other tables; a TobbOra room
            // instead gets a status that records how many placements it already holds.
            if (!Model.Termek.Where(x => x.HivID == TeremId).Single().TobbOra)
            {
                tmpOrarendiTabla = Model.OrarendiTablak.Where(x => x.HivEntitasID == TeremId && x.EntitasTipus == 6).Single().OraHelyek;
                tmpOrarendiTabla = OraHelyBetetele(tmpOrarendiTabla, Nap, Ora, Hetirend, HetirendAzonosito, true, Model, "", TeremId);
            }
            else
            {
                // The post-increment means Sorszama is the count before this placement. A stored
                // count of 2 gives KorlatozottanLehetsegesOra2 and leaves 3 behind. Every value outside 1 to 4,
                // including 0, maps to KorlatozottanLehetsegesOra5.
                int Sorszama = Model.Termek.Where(x => x.HivID == TeremId).Single().TobbOraSzam++;

                // The room slot must exist with this exact Nap, Ora and Hetirend. It is written
                // directly and does not go through OraHelyBetetele.
                var blue = Model.OrarendiTablak
                                .Where(x => x.HivEntitasID == TeremId && x.EntitasTipus == 6)
                                .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == Hetirend).Single();

                // The status set here lasts only when the lesson is finished: while hours remain,
                // the room slot at this Nap and Ora is rewritten further down to
                // KorlatozottanLehetsegesOra5 or NemLehetsegesOra.
                switch (Sorszama)
                {
                    case 1:
                        blue.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;
                        break;
                    case 2:
                        blue.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2;
                        break;
                    case 3:
                        blue.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3;
                        break;
                    case 4:
                        blue.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4;
                        break;
                    default:
                        blue.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5;
                        break;
                }
            }

            // With OriginalHivID set, every teacher-table slot on another day or period becomes
            // VeglegesenUresOra, for this teacher and for all others. The test ignores Hetirend,
            // so every Hetirend row of the chosen Nap and Ora stays untouched.
            if (tanora.OriginalHivID > 0)
            {

                foreach (var item in Model.OrarendiTablak
                    .Where(x => x.HivEntitasID == tanora.HivPedagogusID && x.EntitasTipus == 2)
                    .Single().OraHelyek.Where(x => x.Nap != Nap || x.Ora != Ora)
                    )
                {
                    item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                }

                // Loops over every other teacher table; unlike the lookup above, none of them
                // needs to be unique.
                foreach (var item in Model.OrarendiTablak.Where(x => x.HivEntitasID != tanora.HivPedagogusID && x.EntitasTipus == 2))
                {
                    foreach (var por in item.OraHelyek.Where(x => x.Nap != Nap || x.Ora != Ora))
                    {
                        por.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                    }
                }
            }


            // The lesson's own table is marked too, with the room, which is where the placement is
            // read back from.
            tmpOrarendiTabla = Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivID && x.EntitasTipus == 0).Single().OraHelyek;
            // The entity ID passed here is 0, and TeremId is passed only for this call.
            tmpOrarendiTabla = OraHelyBetetele(tmpOrarendiTabla, Nap, Ora, Hetirend, HetirendAzonosito, true, Model, "", 0,
                TeremId);

            // While hours remain, the teacher and room slots at this Nap and Ora are reset for
            // every Hetirend value, choosing by LehetAznap whether another lesson may still use
            // them.
            if (!Lehetovege)
            {
                // With LehetAznap the slots stay usable as KorlatozottanLehetsegesOra5; a slot
                // already NemLehetsegesOra keeps that status.
                if (tanora.LehetAznap)
                {
                    if (tanora.OriginalHivID > 0)
                    {

                        foreach (var item in Model.OrarendiTablak
                        .Where(x => x.HivEntitasID == tanora.HivPedagogusID && x.EntitasTipus == 2)
                        .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                        {
                            if (item.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra) item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5;
                        }

                        // Other teachers lose this time slot for good.
                        foreach (var item in Model.OrarendiTablak.Where(x => x.HivEntitasID != tanora.HivPedagogusID && x.EntitasTipus == 2))
                        {
                            foreach (var por in item.OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                            {
                                por.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                            }
                        }
                    }

                    foreach (var item in Model.OrarendiTablak
                    .Where(x => x.HivEntitasID == TeremId && x.EntitasTipus == 6)
                    .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                    {
                        if (item.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra) item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5;
                    }
                }
                else
                {
                    // Without LehetAznap the same teacher and room slots become NemLehetsegesOra
                    // outright, overwriting whatever the placement or the TobbOra count wrote.
                    if (tanora.OriginalHivID > 0)
                    {
                        foreach (var item in Model.OrarendiTablak
                        .Where(x => x.HivEntitasID == tanora.HivPedagogusID && x.EntitasTipus == 2)
                        .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                        {
                            item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;
                        }

                        foreach (var item in Model.OrarendiTablak.Where(x => x.HivEntitasID != tanora.HivPedagogusID && x.EntitasTipus == 2))
                        {
                            foreach (var por in item.OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                            {
                                por.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                            }
                        }
                    }

                    foreach (var item in Model.OrarendiTablak
                        .Where(x => x.HivEntitasID == TeremId && x.EntitasTipus == 6)
                        .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                    {
                        item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;
                    }
                }

                // Both placement flags act on the class's home room, its room link. The Single lookup on the
                // room table requires that link, and
                // that room must have exactly one table.
                if (tanora.ElhelyezesTavol)
                {
                    // With OriginalHivID set, the home room's slot is opened as
                    // KorlatozottanLehetsegesOra5 and every other room's slot at this Nap and Ora
                    // is closed.
                    if (tanora.OriginalHivID > 0)
                    {
                        foreach (var item in Model.OrarendiTablak
                        .Where(x => x.HivEntitasID == Model.OsztalyTermek.Where(o => o.OsztalyID == tanora.HivOsztalyID).Select(o => o.TeremID).FirstOrDefault() && x.EntitasTipus == 6)
                        .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                        {
                            item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5;
                        }
                        // The home-room query is evaluated again for each room table compared
                        // here; a class with no room link yields 0 from FirstOrDefault.
                        foreach (var item in Model.OrarendiTablak
                        .Where(x => x.HivEntitasID != Model.OsztalyTermek.Where(o => o.OsztalyID == tanora.HivOsztalyID).Select(o => o.TeremID).FirstOrDefault() && x.EntitasTipus == 6))
                        {
                            foreach (var por in item.OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                            {
                                por.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                            }
                        }
                    }

                    // Runs whether or not OriginalHivID is set, so in that case the home room slot
                    // is written twice with the same value.
                    foreach (var item in Model.OrarendiTablak
                        .Where(x => x.HivEntitasID == Model.OsztalyTermek.Where(o => o.OsztalyID == tanora.HivOsztalyID).Select(o => o.TeremID).FirstOrDefault() && x.EntitasTipus == 6)
                        .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                    {
                        item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5;
                    }
                }

                // Writes exactly what the ElhelyezesTavol block writes; with both flags set the
                // same updates run twice.
                if (tanora.ElhelyezesKozel)
                {
                    if (tanora.OriginalHivID > 0)
                    {
                        foreach (var item in Model.OrarendiTablak
                        .Where(x => x.HivEntitasID == Model.OsztalyTermek.Where(o => o.OsztalyID == tanora.HivOsztalyID).Select(o => o.TeremID).FirstOrDefault() && x.EntitasTipus == 6)
                        .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                        {
                            item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5;
                        }
                        foreach (var item in Model.OrarendiTablak
                        .Where(x => x.HivEntitasID != Model.OsztalyTermek.Where(o => o.OsztalyID == tanora.HivOsztalyID).Select(o => o.TeremID).FirstOrDefault() && x.EntitasTipus == 6))
                        {
                            foreach (var por in item.OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                            {
                                por.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                            }
                        }
                    }

                    foreach (var item in Model.OrarendiTablak
                        .Where(x => x.HivEntitasID == Model.OsztalyTermek.Where(o => o.OsztalyID == tanora.HivOsztalyID).Select(o => o.TeremID).FirstOrDefault() && x.EntitasTipus == 6)
                        .Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora))
                    {
                        item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5;
                    }
                }

            }

            // For a finished lesson, any slot whose status is none of LehetsegesOra and
            // KorlatozottanLehetsegesOra2 to 5 becomes VeglegesenUresOra. Teacher tables are
            // handled only when OriginalHivID is set.
            if (Lehetovege)
            {
                if (tanora.OriginalHivID > 0)
                {
                    foreach (var item in Model.OrarendiTablak
                    .Where(x => x.HivEntitasID == tanora.HivPedagogusID && x.EntitasTipus == 2).Single()
                    .OraHelyek.Where(x => x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.LehetsegesOra
                    && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2
                    && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3
                    && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4
                    && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5))
                    {
                        item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                    }

                    foreach (var item in Model.OrarendiTablak.Where(x => x.HivEntitasID != tanora.HivPedagogusID && x.EntitasTipus == 2))
                    {
                        foreach (var por in item.OraHelyek
                        .Where(x => x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.LehetsegesOra
                        && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2
                        && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3
                        && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4
                        && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5))
                        {
                            por.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                        }
                    }
                }

                // The placed room's table is finalised this way for every finished lesson,
                // whatever OriginalHivID is.
                foreach (var item in Model.OrarendiTablak
                .Where(x => x.HivEntitasID == TeremId && x.EntitasTipus == 6).Single().OraHelyek
                .Where(x => x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.LehetsegesOra
                && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra2
                && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra3
                && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4
                && x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra5))
                {
                    item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesenUresOra;
                }
            }

            // Type 1 marks a finished lesson table. The lesson-table lookup above asks for type 0,
            // so another placement of this lesson throws on Single, while TanoraAdatokKivetel
            // accepts either type.
            if (Lehetovege)
                Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivID && x.EntitasTipus == 0).Single().EntitasTipus = 1;

            return Model;

        }

        /// <summary>
        /// Removes a placement by resetting the slot to LehetsegesOra in the lesson, teacher,
        /// subject, class, group and room tables, and in the tables a group lesson's placement
        /// marked. Only slot statuses change: Oraszam, TobbOraSzam
        /// and the lesson table's EntitasTipus are left as they are.
        /// </summary>
        private Generator TanoraAdatokKivetel(Generator Model, int hivTanoraID, int Nap, int Ora, int Hetirend)
        {
            // Single requires exactly one lesson with this ID.
            Tanora tanora = Model.Tanorak.Where(x => x.HivID == hivTanoraID).Single();
            // The lesson slot must exist with this exact Nap, Ora and Hetirend in the lesson table
            // of type 1 or 0; its HivTeremID, read at the end, identifies the room to free.
            OraHely tanorahely = Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivID && (x.EntitasTipus == 1 || x.EntitasTipus == 0)).Single().OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == Hetirend).Single();
            tanorahely.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;

            // Teacher and subject tables must each exist exactly once, and the slot must exist
            // with this exact Hetirend, or Single throws.
            Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivPedagogusID && x.EntitasTipus == 2).Single()
               .OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == Hetirend).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;

            Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivTantargyID && x.EntitasTipus == 3).Single()
               .OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == Hetirend).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;

            // Class and group tables are reset only when the lesson carries that ID, so a missing
            // link never triggers a lookup.
            if (tanora.HivOsztalyID > 0)
                Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivOsztalyID && x.EntitasTipus == 5).Single()
              .OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == Hetirend).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;

            if (tanora.HivCsoportID > 0)
                Model.OrarendiTablak.Where(x => x.HivEntitasID == tanora.HivCsoportID && x.EntitasTipus == 4).Single()
            .OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == Hetirend).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;

            // A group lesson's placement also marked the source group and the groups split from
            // it, and the classes of its parallel set or of its group; these are freed as well.
            var csop = Model.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).FirstOrDefault();
            // && binds tighter than ||, so the filter picks group tables when the lesson's group
            // was split from a source, matching the source or any group of a lesson sharing it, or
            // class tables linked to the group's parallel set or to the group itself. Filtering
            // tables rather than lessons resets each slot once.
            foreach (OraHely item in Model.OrarendiTablak.Where(x =>
                    x.EntitasTipus == 4 && tanora.OriginalHivCsoportID > 0 && (x.HivEntitasID == tanora.OriginalHivCsoportID || Model.Tanorak.Any(y => y.OriginalHivCsoportID == tanora.OriginalHivCsoportID && y.HivCsoportID == x.HivEntitasID))
                    || x.EntitasTipus == 5 && csop != null && (csop.DisztinktCsopID > 0
                        ? Model.DisztinktCsoportOsztalyok.Any(y => y.DisztinktCsopID == csop.DisztinktCsopID && y.OsztalyID == x.HivEntitasID)
                        : Model.CsoportOsztalyok.Any(y => y.CsoportID == tanora.HivCsoportID && y.OsztalyID == x.HivEntitasID)))
                .SelectMany(x => x.OraHelyek).Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == Hetirend))
                item.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;

            // The room comes from the lesson slot's HivTeremID, not from an argument, so the
            // caller needs only the time to undo a placement; that room must have exactly one
            // table.
            Model.OrarendiTablak.Where(x => x.HivEntitasID == tanorahely.HivTeremID && x.EntitasTipus == 6)
                    .Single()
                    .OraHelyek.Where(x => x.Nap == Nap && x.Ora == Ora && x.Hetirend == Hetirend).Single().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.LehetsegesOra;

            // Only slots with this exact Nap, Ora and Hetirend were reset; statuses the placement
            // wrote to other slots, other teachers and other rooms keep their values.
            return Model;
        }
    }
}
