/*
 * Turns retention-time (RT) edits held in wizard data into quantitation-details update actions,
 * and builds the per-compound contexts those edits start from. The GenerateRTUpdatesList overloads
 * read quantitation details from the database and append CompoundRTContext entries that carry the
 * stored RT as formatted text. ApplyMXPlusC and CalculatePointInterpolation fill NewRT from OldRT,
 * using either a linear formula or interpolation between compounds that already have a NewRT.
 * CalculateRegressionLine gives the least-squares m and c. DoRTUpdates parses the NewRT strings,
 * records every touched method ID in MethodsModified, and runs the resulting actions through a
 * DBUpdater. State is passed only through the wizard data objects and GlobalDatabase lookups, and
 * a value that fails Single.Parse is skipped rather than stopping the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CompoundDatabaseClassLibrary;
using System.Windows;

using WizardData;
using CompoundDatabaseClassLibrary.Actions;

namespace CMDB.UpdateRT
{
    /// <summary>
    /// Holds no state of its own: every member is static and works on the wizard data passed in and
    /// on GlobalDatabase.
    /// </summary>
    public class RTUpdater
    {
        /// <summary>
        /// Returns false without touching the database when there are no contexts; otherwise it
        /// returns what RunActions reports. With MatchingChromatography set, an RT entered for one
        /// quantitation-details row also goes to every row of the same ion detail whose method
        /// shares the analysis method's GUID. Those extra rows are appended to data.CompoundRTs so
        /// they appear alongside the edited ones.
        /// </summary>
        public static bool DoRTUpdates(UpdateRTWizard data)
        {
            if (data.CompoundRTs.Count == 0)
            {
                return false;
            }

            CompoundDatabase db = GlobalDatabase.DB;

            // Actions below are created through this updater's ActionsFactory and are not handed
            // to it again explicitly; RunActions at the end is the single call whose result is
            // returned.
            DBUpdater updater = new DBUpdater(db, null);

            QuantitationDetailsDataSet ds = new QuantitationDetailsDataSet();

            // The matching branch spreads each new RT across methods that share the analysis
            // method's GUID; the else branch updates exactly the rows the user edited.
            if (data.MatchingChromatography)
            {
                AnalysesDataRow row = GlobalDatabase.Analyses[data.AnalysisID];
                int methodID = row.MethodID;
                MethodsDataRow methodRow = GlobalDatabase.Methods[methodID];

                // Both maps are keyed by ion detail ID, and entries are added to them together, so
                // a key present in one is present in the other.
                Dictionary<int, float> ionDetailIdToNewRTMap = new Dictionary<int, float>();
                Dictionary<int, string> ionDetailIdToCompoundMap = new Dictionary<int, string>();
                // Quantitation-details IDs that already have a context in data.CompoundRTs; a
                // filled row with one of these IDs still gets an action but no second context.
                List<int> usedQuanIds = new List<int>();

                // Only the first valid entry per ion detail is kept. An unparsable RT adds neither
                // the ion detail ID to the data set filter nor a map entry.
                foreach (UpdateRTWizard.CompoundRTContext ctx in data.CompoundRTs)
                {
                    if (ctx.NewRT != null && ctx.NewRT.Length > 0)
                    {
                        // QuanDS is indexed by quantitation-details ID; the row supplies the ion
                        // detail ID that keys both maps and the data set filter.
                        QuantitationDetailsDataRow quanRow = GlobalDatabase.QuanDS[ctx.QuantitationDetailsID];
                        if (!usedQuanIds.Contains(ctx.QuantitationDetailsID))
                        {
                            // Recorded even when the RT later fails to parse, so that row is never
                            // appended again as an extra context below.
                            usedQuanIds.Add(ctx.QuantitationDetailsID);
                        }
                        if (!ds.IonDetailIDs.Contains(quanRow.QuantitationDetails_IonDetailsID))
                        {
                            try
                            {
                                // Single.Parse runs before either Add, so a FormatException leaves
                                // both maps and the filter untouched and a later entry for the
                                // same ion detail can still be used. Example: entries "abc" and
                                // then "5.250" for one ion detail store 5.25 when the current
                                // culture uses '.' as the decimal separator.
                                ionDetailIdToNewRTMap.Add(quanRow.QuantitationDetails_IonDetailsID, Single.Parse(ctx.NewRT));
                                ionDetailIdToCompoundMap.Add(quanRow.QuantitationDetails_IonDetailsID, ctx.CompoundName);
                                ds.IonDetailIDs.Add(quanRow.QuantitationDetails_IonDetailsID);
                            }
                            catch (FormatException)
                            {
                                continue;
                            }
                        }
                    }
                }

                // The fill is limited to the ion detail IDs collected above, so every row returned
                // belongs to a compound the user gave a new RT; with none, nothing is read.
                if (ds.IonDetailIDs.Count > 0)
                {
                    ds.FillFromDB(db);
                }
                // Each filled row is tested against the analysis method, first by method ID and
                // then by method GUID.
                foreach (DataRow mds in ds.Dic.Values)
                {
                    bool match = false;
                    QuantitationDetailsDataRow quanRow = mds as QuantitationDetailsDataRow;
                    if (quanRow.QuantitationDetails_MethodID == methodID)
                    {
                        match = true;
                        // MethodsModified is kept free of duplicates; it gathers every method ID
                        // that will receive an update.
                        if (!data.MethodsModified.Contains(methodID))
                        {
                            data.MethodsModified.Add(methodID);
                        }
                    }
                    else
                    {
                        MethodsDataRow quanMethodRow = GlobalDatabase.Methods[quanRow.QuantitationDetails_MethodID];
                        // GUID equality is what links a different method ID to the analysis
                        // method; rows whose method has another GUID get no action.
                        match = quanMethodRow.GUID == methodRow.GUID;
                        if (match && !data.MethodsModified.Contains(quanMethodRow.MethodID))
                        {
                            data.MethodsModified.Add(quanMethodRow.MethodID);
                        }
                    }
                    if (match)
                    {
                        // A matching row the user did not edit directly gets a new context showing
                        // its stored RT and the RT taken from its ion detail. The ContainsKey test
                        // guards the compound-name lookup.
                        if (!usedQuanIds.Contains(quanRow.QuantitationDetails_ID) && ionDetailIdToCompoundMap.ContainsKey(quanRow.QuantitationDetails_IonDetailsID))
                        {
                            UpdateRTWizard.CompoundRTContext context = new UpdateRTWizard.CompoundRTContext(ionDetailIdToCompoundMap[quanRow.QuantitationDetails_IonDetailsID],
                                quanRow.QuantitationDetails_RT.ToString(UpdateRTWizard.CompoundRTContext.RTFormat), quanRow.QuantitationDetails_ID);
                            // NewRT is the parsed float reformatted with RTFormat, so its text can
                            // differ from what the user typed.
                            context.NewRT = ionDetailIdToNewRTMap[quanRow.QuantitationDetails_IonDetailsID].ToString(UpdateRTWizard.CompoundRTContext.RTFormat);
                            data.CompoundRTs.Add(context);
                        }
                        QuantitationDetailsAction action = updater.ActionsFactory.CreateQuantitationDetailsUpdateAction();
                        action.Data["QuantitationDetailsID"] = quanRow.QuantitationDetails_ID;
                        // The action gets the parsed float, not the string; the index into the map
                        // relies on the fill returning only the ion detail IDs collected above.
                        action.Data["RT"] = ionDetailIdToNewRTMap[quanRow.QuantitationDetails_IonDetailsID];
                    }
                }
            }
            else
            {
                // One action per edited context, keyed by that context's own quantitation-details
                // ID.
                foreach (UpdateRTWizard.CompoundRTContext ctx in data.CompoundRTs)
                {
                    if (ctx.NewRT != null && ctx.NewRT.Length > 0)
                    {
                        try
                        {
                            QuantitationDetailsAction action = updater.ActionsFactory.CreateQuantitationDetailsUpdateAction();
                            action.Data["QuantitationDetailsID"] = ctx.QuantitationDetailsID;
                            action.Data["RT"] = Single.Parse(ctx.NewRT);

                            // A FormatException from the parse above skips this MethodsModified
                            // update for the context.
                            QuantitationDetailsDataRow quanRow = GlobalDatabase.QuanDS[ctx.QuantitationDetailsID];
                            if (!data.MethodsModified.Contains(quanRow.QuantitationDetails_MethodID))
                            {
                                data.MethodsModified.Add(quanRow.QuantitationDetails_MethodID);
                            }
                        }
                        catch (FormatException)
                        {
                            continue;
                        }
                    }
                }
            }
            // The result of RunActions is what callers see once there was at least one context.
            return updater.RunActions();
        }

        /// <summary>
        /// Appends to data.CompoundRTs, one context per quantitation-details row of the analysis's
        /// own method whose compound is selected, and never clears earlier entries. The compounds
        /// list must hold trimmed, lower-case names, because each compound name is trimmed and
        /// lower-cased before the Contains test; a null list selects every compound.
        /// </summary>
        public static void GenerateRTUpdatesList(UpdateRTWizard data, List<string> compounds)
        {
            // The compounds of this analysis supply the ion detail IDs that filter the
            // quantitation query.
            CompoundsInAnalysesDataSet ds = new CompoundsInAnalysesDataSet(data.AnalysisID);
            ds.FillFromDB(GlobalDatabase.DB);
            AnalysesDataRow row = GlobalDatabase.Analyses.Dic[data.AnalysisID] as AnalysesDataRow;

            QuantitationDetailsDataSet qds = new QuantitationDetailsDataSet();
            foreach (DataRow datarow in ds.Dic.Values)
            {
                CompoundsInAnalysesDataRow cia = (CompoundsInAnalysesDataRow)datarow;
                qds.IonDetailIDs.Add(cia.IonDetailsID);
            }
            // Limiting the query to the analysis's own method ID means rows of other methods with
            // the same GUID are not listed here.
            qds.MethodID = row.MethodID;
            qds.FillFromDB(GlobalDatabase.DB);

            foreach (DataRow datarow in qds.Dic.Values)
            {
                QuantitationDetailsDataRow dr = (QuantitationDetailsDataRow)datarow;
                // Each row's ion detail leads to its compound, whose name is used for both the
                // filter and the display.
                IonDetailsDataRow idr = GlobalDatabase.IonDetails.Dic[dr.QuantitationDetails_IonDetailsID] as IonDetailsDataRow;
                CompoundDataRow compound = GlobalDatabase.Compound.Dic[idr.CompoundID] as CompoundDataRow;
                // Example: the name " Caffeine " becomes "caffeine" and is listed only if
                // compounds contains "caffeine".
                if (compounds == null || compounds.Contains(compound.Name.Trim().ToLower()))
                {
                    // The context carries the display name, the stored RT formatted with RTFormat,
                    // and the quantitation-details ID that DoRTUpdates later writes to.
                    data.CompoundRTs.Add(new UpdateRTWizard.CompoundRTContext(compound.Name, dr.QuantitationDetails_RT.ToString(UpdateRTWizard.CompoundRTContext.RTFormat),
                        dr.QuantitationDetails_ID));
                }
            }
        }

        /// <summary>
        /// Does nothing when no ion details are given. Otherwise it appends one context per ion
        /// detail ID, in the given order, for the method in data.MethodDetails. Each context is
        /// also indexed in one of two lookups: by quantitation-details ID when that method has a
        /// row, or by compound name when it has none.
        /// </summary>
        public static void GenerateRTUpdatesList(ModifyAnalysisWizardData data)
        {
            if (data.IonDetailsIDs.Count > 0)
            {
                QuantitationDetailsDataSet ds = null;
                int methodId = 0;
                int analysisID = 0;
                if (data.AnalysisID > 0)
                {
                    analysisID = data.AnalysisID;
                }
                else if (data.SelectedAnalyses.Count > 0)
                {
                    if (data.SelectedAnalyses.Count == 1)
                    {
                        analysisID = data.SelectedAnalyses[0];
                        AnalysesDataRow row = GlobalDatabase.Analyses[analysisID];
                        methodId = row.MethodID;
                    }
                    else
                    {
                        bool allMatch = true;
                        int startIndex = data.SelectedAnalyses[0];
                        AnalysesDataRow rowStart = GlobalDatabase.Analyses[startIndex];
                        MethodsDataRow rowMethodStart = GlobalDatabase.Methods[rowStart.MethodID];
                        foreach (int index in data.SelectedAnalyses)
                        {
                            if (index != startIndex)
                            {
                                AnalysesDataRow rowCur = GlobalDatabase.Analyses[index];
                                MethodsDataRow rowMethodCur = GlobalDatabase.Methods[rowCur.MethodID];
                                if (rowMethodCur.GUID != rowMethodStart.GUID)
                                {
                                    allMatch = false;
                                }
                            }
                        }
                        if (allMatch)
                        {
                            methodId = rowMethodStart.MethodID;
                        }
                    }
                }

                ds = new QuantitationDetailsDataSet();

                ds.IonDetailIDs = data.IonDetailsIDs;
                // The query is limited to the given ion detail IDs and to the MethodDetails
                // method, and methodId is reused below to pick the matching rows.
                methodId = ds.MethodID = data.MethodDetails.MethodID;

                ds.FillFromDB(GlobalDatabase.DB);

                foreach (int id in data.IonDetailsIDs)
                {
                    IonDetailsDataRow idr = GlobalDatabase.IonDetails[id];
                    CompoundDataRow cdr = GlobalDatabase.Compound[idr.CompoundID];
                    string t0 = null;
                    int quandetailid = 0;
                    if (ds != null)
                    {
                        // The first row that matches both the method and the ion detail supplies
                        // the old RT and the ID; any later match is ignored.
                        foreach (DataRow ddr in ds.Dic.Values)
                        {
                            QuantitationDetailsDataRow qdr = ddr as QuantitationDetailsDataRow;
                            if (qdr.QuantitationDetails_MethodID == methodId && qdr.QuantitationDetails_IonDetailsID == id)
                            {
                                t0 = qdr.QuantitationDetails_RT.ToString(UpdateRTWizard.CompoundRTContext.RTFormat);
                                quandetailid = qdr.QuantitationDetails_ID;
                                break;
                            }
                        }
                    }

                    // An ion detail with no quantitation row for the method gets "0.000" and
                    // quantitation-details ID 0.
                    UpdateRTWizard.CompoundRTContext context = new UpdateRTWizard.CompoundRTContext(cdr.Name, (t0 != null ? t0 : "0.000"), quandetailid);
                    context.NewRT = (t0 != null ? t0 : "0.000"); // Initialize to old RT because we don't want to change RTs in existing data quanmods
                    data.CompoundRTs.Add(context);

                    // ID 0 marks the no-row case, so those contexts are keyed by compound name
                    // instead. In both lookups the first context for a key is kept, which means
                    // two row-less ion details of one compound share a single name entry.
                    if (quandetailid > 0)
                    {
                        if (!data.QuanDetailRTUpdateLookup.ContainsKey(quandetailid))
                        {
                            data.QuanDetailRTUpdateLookup.Add(quandetailid, context);
                        }
                    }
                    else
                    {
                        if (!data.CompoundNameRTUpdateLookup.ContainsKey(cdr.Name))
                        {
                            data.CompoundNameRTUpdateLookup.Add(cdr.Name, context);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites NewRT of every context with m·OldRT + c, clamped at zero. When m is not
        /// positive or OldRT is empty, NewRT becomes OldRT, so m = 0 restores the old values.
        /// Example: m = 1.02, c = -0.1 and OldRT 5.000 give 5.1 − 0.1 = 5.0; m = 1, c = -2 and
        /// OldRT 1.5 give -0.5, which is stored as 0.
        /// </summary>
        public static void ApplyMXPlusC(UpdateRTWizard data, float m, float c)
        {
            foreach (UpdateRTWizard.CompoundRTContext ctx in data.CompoundRTs)
            {
                try
                {
                    if (ctx.OldRT != null && ctx.OldRT.Length > 0 && m > 0.0f)
                    {
                        float newRT = m * Single.Parse(ctx.OldRT) + c;

                        // Min RT = 0
                        if (newRT < 0.0f)
                        {
                            newRT = 0.0f;
                        }

                        ctx.NewRT = newRT.ToString(UpdateRTWizard.CompoundRTContext.RTFormat);
                    }
                    else
                    {
                        ctx.NewRT = ctx.OldRT;
                    }
                }
                catch (FormatException)
                {
                    // An OldRT that does not parse leaves that context's NewRT as it was.
                    continue;
                }
            }
        }

        /// <summary>
        /// Ordinary least-squares fit of y on x. x comes from OldRT; y comes from DeltaT when delta
        /// is true and from NewRT otherwise. Only contexts with non-empty OldRT and NewRT are
        /// counted, even in delta mode where NewRT is never read. Example: the points (2, 0.1) and
        /// (4, 0.3) give n = 2, sumX = 6, sumY = 0.4, sumXY = 1.4 and sumXX = 20, so m = (2.8 −
        /// 2.4) / (40 − 36) = 0.1 and c = (0.4 − 0.6) / 2 = -0.1.
        /// </summary>
        private static void CalculateRegressionLine(List<UpdateRTWizard.CompoundRTContext> ctxs, out float m, out float c, bool delta)
        {
            float sumX = 0.0f;
            float sumY = 0.0f;
            float sumXY = 0.0f;
            float sumXX = 0.0f;
            int n = 0;

            m = 0.0f;
            c = 0.0f;

            foreach (UpdateRTWizard.CompoundRTContext ctx in ctxs)
            {
                try
                {
                    if (ctx.OldRT != null && ctx.OldRT.Length > 0 && ctx.NewRT != null && ctx.NewRT.Length > 0)
                    {
                        float x = Single.Parse(ctx.OldRT);
                        float y = (delta ? Single.Parse(ctx.DeltaT) : Single.Parse(ctx.NewRT));
                        sumX += x;
                        sumY += y;
                        sumXY += (x * y);
                        sumXX += (x * x);
                        n++;
                    }
                }
                catch(FormatException)
                {
                    continue;
                }
            }

            // Float division does not throw. With no usable points m and c are NaN, and when every
            // x is equal the denominator is zero, so m is NaN or infinite.
            m = ((n * sumXY) - (sumX * sumY)) / ((n * sumXX) - (sumX * sumX));
            c = (sumY - m * sumX) / n;
        }

        /// <summary>
        /// Fits NewRT against OldRT over every context, yielding m and c in the form ApplyMXPlusC
        /// takes.
        /// </summary>
        public static void CalculateRegressionLine(UpdateRTWizard data, out float m, out float c)
        {
            CalculateRegressionLine(data.CompoundRTs, out m, out c, false);
        }

        /// <summary>
        /// Fills blank NewRTs from the reference compounds, those already given a NewRT. A compound
        /// between two references takes the delta on the line through them. Outside the range it
        /// uses the nearest reference's delta (UT_INTERP_POINT_LAST), or, for UT_INTERP_POINT_ALL,
        /// the line through the nearest two references on that side.
        /// </summary>
        public static void CalculatePointInterpolation(UpdateRTWizard data)
        {
            // References are captured before any filling, so values computed in this call never
            // act as references for other compounds.
            List<UpdateRTWizard.CompoundRTContext> ctxs = new List<UpdateRTWizard.CompoundRTContext>();
            foreach (UpdateRTWizard.CompoundRTContext ctx in data.CompoundRTs)
            {
                if (ctx.NewRT != null && ctx.NewRT.Length > 0)
                {
                    ctxs.Add(ctx);
                }
            }

            foreach (UpdateRTWizard.CompoundRTContext ctx in data.CompoundRTs)
            {
                if (ctx.NewRT == null || ctx.NewRT.Length == 0)
                {
                    try
                    {
                        // An empty or unparsable OldRT on this compound, or an unparsable OldRT or
                        // DeltaT on a reference it reads, throws FormatException and leaves this
                        // NewRT blank.
                        float oldrt = Single.Parse(ctx.OldRT);

                        // Find closest known RT less than the unknown one (prevRT) and closest known RT greater than the unknown one (nextRT)
                        float prevRT = 0.0f;
                        // prevRT starts at 0, so a reference with OldRT at or below 0 is never
                        // chosen as the previous one; nextRT starts at MaxValue, so any larger
                        // reference qualifies.
                        float nextRT = Single.MaxValue;
                        UpdateRTWizard.CompoundRTContext prevCtx = null;
                        UpdateRTWizard.CompoundRTContext nextCtx = null;

                        foreach (UpdateRTWizard.CompoundRTContext ectx in ctxs)
                        {
                            float t = Single.Parse(ectx.OldRT);

                            // A reference with exactly this compound's OldRT fits neither branch
                            // and is ignored.
                            if (t < oldrt && t > prevRT)
                            {
                                prevRT = t;
                                prevCtx = ectx;
                            }
                            else if (t > oldrt && t < nextRT)
                            {
                                nextRT = t;
                                nextCtx = ectx;
                            }
                        }

                        if (prevCtx == null)
                        {
                            if (nextCtx != null)
                            {
                                // If data.Type is neither interpolation type, this context keeps
                                // its blank NewRT.
                                if (data.Type == UpdateRTWizard.UpdateType.UT_INTERP_POINT_LAST)
                                {
                                    // POINT_LAST shifts by the nearest reference's DeltaT and has
                                    // no zero clamp. Example: OldRT 1.0 with a nearest DeltaT of
                                    // -0.2 gives 0.8.
                                    float delta = Single.Parse(nextCtx.DeltaT);
                                    oldrt += delta;
                                    ctx.NewRT = oldrt.ToString(UpdateRTWizard.CompoundRTContext.RTFormat);
                                }
                                else if (data.Type == UpdateRTWizard.UpdateType.UT_INTERP_POINT_ALL)
                                {
                                    UpdateRTWizard.CompoundRTContext nextnextCtx = null;
                                    float nextT = Single.Parse(nextCtx.OldRT);
                                    // Second search: the smallest reference OldRT above the
                                    // nearest one.
                                    float nextNextRT = Single.MaxValue;
                                    foreach (UpdateRTWizard.CompoundRTContext ectx in ctxs)
                                    {
                                        float t = Single.Parse(ectx.OldRT);
                                        if (t > nextT && t < nextNextRT)
                                        {
                                            nextNextRT = t;
                                            nextnextCtx = ectx;
                                        }
                                    }
                                    // With only one reference above, POINT_ALL falls back to the
                                    // unchanged OldRT instead of using that reference's delta.
                                    if (nextnextCtx != null)
                                    {
                                        // Find the curve between 'nextCtx' and 'nextnextCtx'
                                        List<UpdateRTWizard.CompoundRTContext> regressionctxs = new List<UpdateRTWizard.CompoundRTContext>();
                                        regressionctxs.Add(nextCtx);
                                        regressionctxs.Add(nextnextCtx);

                                        float localm = 0.0f;
                                        float localc = 0.0f;
                                        // Delta mode fits DeltaT on OldRT, and for two distinct
                                        // points that fit is the line through them.
                                        CalculateRegressionLine(regressionctxs, out localm, out localc, true);

                                        // Example: references (OldRT 4.0, DeltaT 0.3) and (6.0,
                                        // 0.5) give m = 0.1 and c = -0.1, so a compound at 1.0
                                        // gets a delta of 0.0 and keeps 1.0.
                                        float delta = localm * oldrt + localc;
                                        float newrt = oldrt + delta;

                                        // Min RT = 0
                                        if (newrt < 0.0f)
                                        {
                                            newrt = 0.0f;
                                        }

                                        ctx.NewRT = newrt.ToString(UpdateRTWizard.CompoundRTContext.RTFormat);
                                    }
                                    else
                                    {
                                        ctx.NewRT = ctx.OldRT;
                                    }
                                }
                            }
                            else
                            {
                                // No references at all: NewRT copies OldRT.
                                ctx.NewRT = ctx.OldRT;
                            }
                        }
                        else if(nextCtx == null)
                        {
                            if (prevCtx != null)
                            {
                                if (data.Type == UpdateRTWizard.UpdateType.UT_INTERP_POINT_LAST)
                                {
                                    float delta = Single.Parse(prevCtx.DeltaT);
                                    oldrt += delta;
                                    ctx.NewRT = oldrt.ToString(UpdateRTWizard.CompoundRTContext.RTFormat);
                                }
                                else if (data.Type == UpdateRTWizard.UpdateType.UT_INTERP_POINT_ALL)
                                {
                                    UpdateRTWizard.CompoundRTContext prevprevCtx = null;
                                    float prevT = Single.Parse(prevCtx.OldRT);
                                    // Starting at 0 again excludes references at or below 0 as the
                                    // second one below.
                                    float prevPrevRT = 0.0f;
                                    foreach (UpdateRTWizard.CompoundRTContext ectx in ctxs)
                                    {
                                        float t = Single.Parse(ectx.OldRT);
                                        if (t < prevT && t > prevPrevRT)
                                        {
                                            prevPrevRT = t;
                                            prevprevCtx = ectx;
                                        }
                                    }
                                    if (prevprevCtx != null)
                                    {
                                        // Find the curve between 'prevCtx' and 'prevprevCtx'
                                        List<UpdateRTWizard.CompoundRTContext> regressionctxs = new List<UpdateRTWizard.CompoundRTContext>();
                                        regressionctxs.Add(prevCtx);
                                        regressionctxs.Add(prevprevCtx);

                                        float localm = 0.0f;
                                        float localc = 0.0f;
                                        CalculateRegressionLine(regressionctxs, out localm, out localc, true);

                                        float delta = localm * oldrt + localc;
                                        float newrt = oldrt + delta;

                                        // Min RT = 0
                                        if (newrt < 0.0f)
                                        {
                                            newrt = 0.0f;
                                        }

                                        ctx.NewRT = newrt.ToString(UpdateRTWizard.CompoundRTContext.RTFormat);
                                    }
                                    else
                                    {
                                        // With only one reference below, POINT_ALL keeps the old
                                        // RT.
                                        ctx.NewRT = ctx.OldRT;
                                    }
                                }
                            }
                            else
                            {
                                ctx.NewRT = ctx.OldRT;
                            }
                        }
                        else
                        {
                            // Find the curve between 'nextCtx' and 'prevCtx'
                            List<UpdateRTWizard.CompoundRTContext> regressionctxs = new List<UpdateRTWizard.CompoundRTContext>();
                            regressionctxs.Add(nextCtx);
                            regressionctxs.Add(prevCtx);

                            float localm = 0.0f;
                            float localc = 0.0f;
                            CalculateRegressionLine(regressionctxs, out localm, out localc, true);

                            float delta = localm * oldrt + localc;
                            float newrt = oldrt + delta;

                            // Min RT = 0
                            if (newrt < 0.0f)
                            {
                                newrt = 0.0f;
                            }

                            ctx.NewRT = newrt.ToString(UpdateRTWizard.CompoundRTContext.RTFormat);
                        }
                    }
                    catch(FormatException)
                    {
                        continue;
                    }
                }
            }
        }
    }
}
