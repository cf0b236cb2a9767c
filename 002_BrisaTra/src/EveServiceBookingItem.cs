/*
 * Maps rows of table T_SGServiceBookingItem to and from objects with public fields, using the
 * shared ODBC connection from EveDbController.Instance. GetById and GetByPeriodCertNo run a
 * 35-column SELECT and pass the reader to the private constructor, which reads the columns by
 * position in that same order. Insert writes 33 of those columns and stores the new identity in
 * SgServiceBookingItemId. Update writes the same 33 columns for that key. The static deletes
 * return affected row counts. Every SQL statement uses positional ? placeholders, so the order in
 * which parameters are added must match the order of the placeholders exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;

namespace BrisaTra {
    /// <summary>
    /// Each public field mirrors one column, and a column name ending in _N maps to the field
    /// without that suffix. SgServiceBookingItemId is the value Insert fills and Update and
    /// DeleteById match on, so an object keeps its link to its row only through that field.
    /// </summary>
    public class EveServiceBookingItem {

        // Constructors
        public EveServiceBookingItem() { }

        // Constructor from odbc reader
        private EveServiceBookingItem(OdbcDataReader reader) {

            // ix walks the columns in the order both SELECT lists give them, 0 through 34. A
            // reader from any other query must return the same 35 columns in the same order, or
            // fields get the wrong values or a conversion throws.
            int ix = 0;

            // SgServiceBookingItemId, 0, int, not null, key
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                // A SQL NULL comes back as DBNull.Value, which IsDBNull catches, and the field
                // then keeps its default (0, false or null). Callers therefore cannot tell a NULL
                // from a stored zero or false.
                this.SgServiceBookingItemId = Convert.ToInt32(reader[ix]);
            }
            ix++;

            // SgServiceBookingId, 1, int, not null
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgServiceBookingId = Convert.ToInt32(reader[ix]);
            }
            ix++;

            // SgEquipmentId, 2, int, 
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgEquipmentId = Convert.ToInt32(reader[ix]);
            }
            ix++;

            // SgCylPeriodCertNoTx, 3, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                // Text is taken as returned and never trimmed, so fixed-width character columns
                // keep any trailing pad spaces. A NULL leaves the field null.
                this.SgCylPeriodCertNoTx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgActualStartDate, 4, date
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                // The unboxing cast needs the driver to return a DateTime for this column, and any
                // other type throws InvalidCastException. The date is kept as yyyy-MM-dd text, the
                // same shape Insert and Update send back as a string parameter.
                this.SgActualStartDate = ((DateTime?)reader[ix]).GetValueOrDefault().ToString("yyyy-MM-dd");
            }
            ix++;

            // SgActualEndDate, 5, date
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                // Same conversion as the start date. A NULL end date leaves the field null, which
                // Insert and Update turn back into DBNull.
                this.SgActualEndDate = ((DateTime?)reader[ix]).GetValueOrDefault().ToString("yyyy-MM-dd");
            }
            ix++;

            // SgFaultTx, 6, nvarchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgFaultTx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgActionTakenTx, 7, nvarchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgActionTakenTx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgCylROCFittedBl, 8, bit
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                // Convert.ToBoolean passes a bool through unchanged and maps a number to true when
                // it is nonzero, so a bit column gives the same flag whichever of the two the
                // driver returns.
                this.SgCylROCFittedBl = Convert.ToBoolean(reader[ix]);
            }
            ix++;

            // SgCylROCColorTx, 9, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylROCColorTx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgCylHydroBl, 10, bit
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylHydroBl = Convert.ToBoolean(reader[ix]);
            }
            ix++;

            // SgCylLastHydroTx, 11, char
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylLastHydroTx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgLastUpdatedDate, 12, datetime
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                // The time is kept to the second on a 24-hour clock, and fractional seconds are
                // dropped. The ':' in the pattern is the current culture's time separator. Insert
                // and Update never write this column, so a change to this field is not saved.
                this.SgLastUpdatedDate = ((DateTime?)reader[ix]).GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            }
            ix++;

            // SgCylBurstDiscBl, 13, bit
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylBurstDiscBl = Convert.ToBoolean(reader[ix]);
            }
            ix++;

            // SgCylPaintConditionTx, 14, char
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylPaintConditionTx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgCylPittingLocationTx, 15, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylPittingLocationTx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgCylROCColor2Tx, 16, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylROCColor2Tx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgCylThreadConditionTx, 17, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylThreadConditionTx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgCylMPETx, 18, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylMPETx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgCylBuretReadingTx, 19, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylBuretReadingTx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgCylActionTakenTx, 20, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylActionTakenTx = (reader[ix] ?? "").ToString();
            }
            ix++;

            // SgCylFireDamageBl, 21, bit
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylFireDamageBl = Convert.ToBoolean(reader[ix]);
            }
            ix++;

            // SgCylOdorBl, 22, bit
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylOdorBl = Convert.ToBoolean(reader[ix]);
            }
            ix++;

            // SgCylBulgesBl, 23, bit
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylBulgesBl = Convert.ToBoolean(reader[ix]);
            }
            ix++;

            // SgCylAccuracyVerifiedBl, 24, bit
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylAccuracyVerifiedBl = Convert.ToBoolean(reader[ix]);
            }
            ix++;

            // SgCylROCFitted2Bl, 25, bit
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylROCFitted2Bl = Convert.ToBoolean(reader[ix]);
            }
            ix++;

            // SgCylAbrasionsIn, 26, float, not null
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                // Convert.ToInt32 rounds a floating value to the nearest integer, with halves
                // going to the even neighbour: 2.5 becomes 2 and 3.5 becomes 4. Any stored
                // fraction is lost, and Update later writes back the rounded value. A value
                // outside the int range throws OverflowException.
                this.SgCylAbrasionsIn = Convert.ToInt32(reader[ix]);
            }
            ix++;

            // SgCylConditionIn, 27, float, not null
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylConditionIn = Convert.ToInt32(reader[ix]);
            }
            ix++;

            // SgCylExtExamIn, 28, float
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylExtExamIn = Convert.ToInt32(reader[ix]);
            }
            ix++;

            // SgCylIntExamIn, 29, float
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylIntExamIn = Convert.ToInt32(reader[ix]);
            }
            ix++;

            // SgCylHydroPassBl, 30, bit
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylHydroPassBl = Convert.ToBoolean(reader[ix]);
            }
            ix++;

            // SgCylRepeatVisualPassBl, 31, bit
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylRepeatVisualPassBl = Convert.ToBoolean(reader[ix]);
            }
            ix++;

            // SgCylThreadExamIn, 32, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                // If the column returns text, Convert.ToInt32 parses it using the current culture.
                // Text that is not a whole number throws FormatException and aborts the whole
                // read.
                this.SgCylThreadExamIn = Convert.ToInt32(reader[ix]);
            }
            ix++;

            // SgCylHydroPassIn, 33, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylHydroPassIn = Convert.ToInt32(reader[ix]);
            }
            ix++;

            // SgCylRepeatVisualPassIn, 34, nchar
            if (reader[ix] != null && !reader.IsDBNull(ix)) {
                this.SgCylRepeatVisualPassIn = Convert.ToInt32(reader[ix]);
            }
            // After this increment ix equals 35, the column count of both SELECT lists. NameId
            // below is built from fields set above: cert C100 with id 12 gives "C100, Id:12", and
            // a NULL cert gives ", Id:12".
            ix++;


            // Name Id for UI Display
            this.NameId = string.Format(
                "{0}, Id:{1}", 
                this.SgCylPeriodCertNoTx, 
                this.SgServiceBookingItemId);
        }

        // Get SGServiceBookingItem by SgCylPeriodCertNoTx_N
        public static EveServiceBookingItem GetByPeriodCertNo(string sgCylPeriodCertNoTx) {

            // Stays null when the connection is not open or no row matches, so callers must check
            // for null rather than wait for an exception when a record is missing.
            EveServiceBookingItem rtnObj = null;

            if (EveDbController.Instance.IsOpen()) {

                // This column list must stay in step with the constructor's positional reads.
                // Adding, removing or reordering a column here means changing the constructor to
                // match.
                string sqlCmdStr = @"
                    SELECT
                        SGServiceBookingItemID,
                        SgServiceBookingID,
                        SgEquipmentID,
                        SgCylPeriodCertNoTx_N,
                        SgActualStartDate_N,
                        SgActualEndDate_N,
                        SgFaultTx_N,
                        SgActionTakenTx_N,
                        SgCylROCFittedBl,
                        SgCylROCColorTx_N,
                        SgCylHydroBl,
                        SgCylLastHydroTx_N,
                        SgLastUpdatedDate,
                        SgCylBurstDiscBl,
                        SgCylPaintConditionTx_N,
                        SgCylPittingLocationTx_N,
                        SgCylROCColor2Tx_N,
                        SgCylThreadConditionTx_N,
                        SgCylMPETx_N,
                        SgCylBuretReadingTx_N,
                        SgCylActionTakenTx_N,
                        SgCylFireDamageBl,
                        SgCylOdorBl,
                        SgCylBulgesBl,
                        SgCylAccuracyVerifiedBl,
                        SgCylROCFitted2Bl,
                        SgCylAbrasionsIn_N,
                        SgCylConditionIn_N,
                        SgCylExtExamIn,
                        SgCylIntExamIn,
                        SgCylHydroPassBl,
                        SgCylRepeatVisualPassBl,
                        SgCylThreadExamIn,
                        SgCylHydroPassIn,
                        SgCylRepeatVisualPassIn
                    FROM T_SGServiceBookingItem
                    WHERE SgCylPeriodCertNoTx_N = ?;";

                using (OdbcCommand cmd = new OdbcCommand(sqlCmdStr, EveDbController.Instance.Connection)) {

                    // ODBC binds each ? by position, not by parameter name, so the name is only a
                    // label. The value is sent as a parameter rather than spliced into the SQL
                    // text.
                    cmd.Parameters.Add(new OdbcParameter("SGCYLPERIODCERTNOTX_N", sgCylPeriodCertNoTx));

                    using (OdbcDataReader rowReader = cmd.ExecuteReader()) {

                        // Only the first row is read. With no ORDER BY, if several rows share a
                        // cert number the database decides which one is returned.
                        if (rowReader.Read()) {
                            rtnObj = new EveServiceBookingItem(rowReader);
                        }
                    }
                }
            }

            return( rtnObj );
        }

        // Get SGServiceBookingItem by SGServiceBookingItemID
        public static EveServiceBookingItem GetById(int sbServiceBookingItemId) {

            EveServiceBookingItem rtnObj = null;

            // Same flow as GetByPeriodCertNo, but matching on the key column. A closed connection
            // returns null rather than throwing.
            if (EveDbController.Instance.IsOpen()) {

                string sqlCmdStr = @"
                    SELECT
                        SGServiceBookingItemID,
                        SgServiceBookingID,
                        SgEquipmentID,
                        SgCylPeriodCertNoTx_N,
                        SgActualStartDate_N,
                        SgActualEndDate_N,
                        SgFaultTx_N,
                        SgActionTakenTx_N,
                        SgCylROCFittedBl,
                        SgCylROCColorTx_N,
                        SgCylHydroBl,
                        SgCylLastHydroTx_N,
                        SgLastUpdatedDate,
                        SgCylBurstDiscBl,
                        SgCylPaintConditionTx_N,
                        SgCylPittingLocationTx_N,
                        SgCylROCColor2Tx_N,
                        SgCylThreadConditionTx_N,
                        SgCylMPETx_N,
                        SgCylBuretReadingTx_N,
                        SgCylActionTakenTx_N,
                        SgCylFireDamageBl,
                        SgCylOdorBl,
                        SgCylBulgesBl,
                        SgCylAccuracyVerifiedBl,
                        SgCylROCFitted2Bl,
                        SgCylAbrasionsIn_N,
                        SgCylConditionIn_N,
                        SgCylExtExamIn,
                        SgCylIntExamIn,
                        SgCylHydroPassBl,
                        SgCylRepeatVisualPassBl,
                        SgCylThreadExamIn,
                        SgCylHydroPassIn,
                        SgCylRepeatVisualPassIn
                    FROM T_SGServiceBookingItem
                    WHERE SGServiceBookingItemID = ?;";

                using (OdbcCommand cmd = new OdbcCommand(sqlCmdStr, EveDbController.Instance.Connection)) {

                    // The only parameter, bound to the single ? in the WHERE clause.
                    cmd.Parameters.Add(new OdbcParameter("SGSERVICEBOOKINGITEMID", sbServiceBookingItemId));

                    using (OdbcDataReader rowReader = cmd.ExecuteReader()) {

                        if (rowReader.Read()) {
                            rtnObj = new EveServiceBookingItem(rowReader);
                        }
                    }
                }
            }

            return (rtnObj);
        }

        // Insert SGServiceBookingItem, Set SGServiceBookingItemID
        public void Insert() {

            // Lists 33 columns against 33 placeholders (three rows of ten plus three) and leaves
            // out the key and SgLastUpdatedDate. The trailing SELECT runs in the same batch, so
            // SCOPE_IDENTITY gives the key generated by this INSERT. The CAST to INT makes the
            // scalar an int, so the unboxing cast below succeeds.
            string sqlCmdStr = @"
                INSERT INTO T_SGServiceBookingItem (
                    SgServiceBookingID,
                    SgEquipmentID,
                    SgCylPeriodCertNoTx_N,
                    SgActualStartDate_N,
                    SgActualEndDate_N,
                    SgFaultTx_N,
                    SgActionTakenTx_N,
                    SgCylROCFittedBl,
                    SgCylROCColorTx_N,
                    SgCylHydroBl,
                    SgCylLastHydroTx_N,
                    SgCylBurstDiscBl,
                    SgCylPaintConditionTx_N,
                    SgCylPittingLocationTx_N,
                    SgCylROCColor2Tx_N,
                    SgCylThreadConditionTx_N,
                    SgCylMPETx_N,
                    SgCylBuretReadingTx_N,
                    SgCylActionTakenTx_N,
                    SgCylFireDamageBl,
                    SgCylOdorBl,
                    SgCylBulgesBl,
                    SgCylAccuracyVerifiedBl,
                    SgCylROCFitted2Bl,
                    SgCylAbrasionsIn_N,
                    SgCylConditionIn_N,
                    SgCylExtExamIn,
                    SgCylIntExamIn,
                    SgCylHydroPassBl,
                    SgCylRepeatVisualPassBl,
                    SgCylThreadExamIn,
                    SgCylHydroPassIn,
                    SgCylRepeatVisualPassIn
                )
                VALUES (
                    ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,
                    ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,
                    ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,
                    ?, ?, ?
                );
                SELECT CAST(SCOPE_IDENTITY() AS INT) AS LAST_IDENTITY;";

            // Unlike the getters, this does not check IsOpen, so the shared connection must
            // already be open or the execute call throws.
            using (OdbcCommand cmd = new OdbcCommand(sqlCmdStr, EveDbController.Instance.Connection)) {

                // Parameters must be added in exactly the column order of the INSERT list. A
                // missed or swapped line shifts every later value into the wrong column with no
                // error, as long as the types still convert.
                cmd.Parameters.Add(new OdbcParameter("SGSERVICEBOOKINGID", SgServiceBookingId));
                cmd.Parameters.Add(new OdbcParameter("SGEQUIPMENTID", SgEquipmentId));
                // A null string is sent as an empty string, so this path never writes NULL into
                // these text columns.
                cmd.Parameters.Add(new OdbcParameter("SGCYLPERIODCERTNOTX_N", SgCylPeriodCertNoTx ?? ""));
                // A null or empty date string is written as NULL rather than as empty text. A
                // non-empty one is sent as text for the database to convert, so it must be in a
                // form the database parses, such as the yyyy-MM-dd the constructor produces.
                if (String.IsNullOrEmpty(SgActualStartDate)) {
                    cmd.Parameters.Add(new OdbcParameter("SGACTUALSTARTDATE_N", DBNull.Value));
                } else {
                    cmd.Parameters.Add(new OdbcParameter("SGACTUALSTARTDATE_N", SgActualStartDate));
                }
                if (String.IsNullOrEmpty(SgActualEndDate)) {
                    cmd.Parameters.Add(new OdbcParameter("SGACTUALENDDATE_N", DBNull.Value));
                } else {
                    cmd.Parameters.Add(new OdbcParameter("SGACTUALENDDATE_N", SgActualEndDate));
                }
                cmd.Parameters.Add(new OdbcParameter("SGFAULTTX_N", SgFaultTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGACTIONTAKENTX_N", SgActionTakenTx ?? ""));
                // Bool fields go out as booleans for the bit columns, so an unset flag is stored
                // as false, not NULL.
                cmd.Parameters.Add(new OdbcParameter("SGCYLROCFITTEDBL", SgCylROCFittedBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLROCCOLORTX_N", SgCylROCColorTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLHYDROBL", SgCylHydroBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLLASTHYDROTX_N", SgCylLastHydroTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLBURSTDISCBL", SgCylBurstDiscBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLPAINTCONDITIONTX_N", SgCylPaintConditionTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLPITTINGLOCATIONTX_N", SgCylPittingLocationTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLROCCOLOR2TX_N", SgCylROCColor2Tx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLTHREADCONDITIONTX_N", SgCylThreadConditionTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLMPETX_N", SgCylMPETx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLBURETREADINGTX_N", SgCylBuretReadingTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLACTIONTAKENTX_N", SgCylActionTakenTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLFIREDAMAGEBL", SgCylFireDamageBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLODORBL", SgCylOdorBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLBULGESBL", SgCylBulgesBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLACCURACYVERIFIEDBL", SgCylAccuracyVerifiedBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLROCFITTED2BL", SgCylROCFitted2Bl));
                // These int fields are written as whole numbers, so any fraction lost when the
                // constructor rounded the value is not restored.
                cmd.Parameters.Add(new OdbcParameter("SGCYLABRASIONSIN_N", SgCylAbrasionsIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLCONDITIONIN_N", SgCylConditionIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLEXTEXAMIN", SgCylExtExamIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLINTEXAMIN", SgCylIntExamIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLHYDROPASSBL", SgCylHydroPassBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLREPEATVISUALPASSBL", SgCylRepeatVisualPassBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLTHREADEXAMIN", SgCylThreadExamIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLHYDROPASSIN", SgCylHydroPassIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLREPEATVISUALPASSIN", SgCylRepeatVisualPassIn));

                // ExecuteScalar returns the first column of the first row, which here is the
                // identity from the trailing SELECT. Storing it lets a later Update or DeleteById
                // on this object target the new row. If no value comes back, the cast throws after
                // the insert has already run, and the field keeps its old value.
                SgServiceBookingItemId = (int) cmd.ExecuteScalar();
            }
        }

        // Update SGServiceBookingItem by SgServiceBookingItemId (PK)
        public int Update() {

            // Writes the same 33 columns as Insert, so the object's whole state overwrites the
            // row, including any field left at its default. Load the row first to keep the values
            // already stored. SgLastUpdatedDate is not in the SET list.
            string sqlCmdStr = @"
                UPDATE T_SGServiceBookingItem 
                SET
                    SgServiceBookingID = ?,
                    SgEquipmentID = ?,
                    SgCylPeriodCertNoTx_N = ?,
                    SgActualStartDate_N = ?,
                    SgActualEndDate_N = ?,
                    SgFaultTx_N = ?,
                    SgActionTakenTx_N = ?,
                    SgCylROCFittedBl = ?,
                    SgCylROCColorTx_N = ?,
                    SgCylHydroBl = ?,
                    SgCylLastHydroTx_N = ?,
                    SgCylBurstDiscBl = ?,
                    SgCylPaintConditionTx_N = ?,
                    SgCylPittingLocationTx_N = ?,
                    SgCylROCColor2Tx_N = ?,
                    SgCylThreadConditionTx_N = ?,
                    SgCylMPETx_N = ?,
                    SgCylBuretReadingTx_N = ?,
                    SgCylActionTakenTx_N = ?,
                    SgCylFireDamageBl = ?,
                    SgCylOdorBl = ?,
                    SgCylBulgesBl = ?,
                    SgCylAccuracyVerifiedBl = ?,
                    SgCylROCFitted2Bl = ?,
                    SgCylAbrasionsIn_N = ?,
                    SgCylConditionIn_N = ?,
                    SgCylExtExamIn = ?,
                    SgCylIntExamIn = ?,
                    SgCylHydroPassBl = ?,
                    SgCylRepeatVisualPassBl = ?,
                    SgCylThreadExamIn = ?,
                    SgCylHydroPassIn = ?,
                    SgCylRepeatVisualPassIn = ?
                WHERE SgServiceBookingItemId = ?;";

            using (OdbcCommand cmd = new OdbcCommand(sqlCmdStr, EveDbController.Instance.Connection)) {

                // Same positional order as the SET list, with the key added last.
                cmd.Parameters.Add(new OdbcParameter("SGSERVICEBOOKINGID", SgServiceBookingId));
                cmd.Parameters.Add(new OdbcParameter("SGEQUIPMENTID", SgEquipmentId));
                cmd.Parameters.Add(new OdbcParameter("SGCYLPERIODCERTNOTX_N", SgCylPeriodCertNoTx ?? ""));
                if (String.IsNullOrEmpty(SgActualStartDate)) {
                    cmd.Parameters.Add(new OdbcParameter("SGACTUALSTARTDATE_N", DBNull.Value));
                } else {
                    cmd.Parameters.Add(new OdbcParameter("SGACTUALSTARTDATE_N", SgActualStartDate));
                }
                if (String.IsNullOrEmpty(SgActualEndDate)) {
                    cmd.Parameters.Add(new OdbcParameter("SGACTUALENDDATE_N", DBNull.Value));
                } else {
                    cmd.Parameters.Add(new OdbcParameter("SGACTUALENDDATE_N", SgActualEndDate));
                }
                cmd.Parameters.Add(new OdbcParameter("SGFAULTTX_N", SgFaultTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGACTIONTAKENTX_N", SgActionTakenTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLROCFITTEDBL", SgCylROCFittedBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLROCCOLORTX_N", SgCylROCColorTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLHYDROBL", SgCylHydroBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLLASTHYDROTX_N", SgCylLastHydroTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLBURSTDISCBL", SgCylBurstDiscBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLPAINTCONDITIONTX_N", SgCylPaintConditionTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLPITTINGLOCATIONTX_N", SgCylPittingLocationTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLROCCOLOR2TX_N", SgCylROCColor2Tx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLTHREADCONDITIONTX_N", SgCylThreadConditionTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLMPETX_N", SgCylMPETx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLBURETREADINGTX_N", SgCylBuretReadingTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLACTIONTAKENTX_N", SgCylActionTakenTx ?? ""));
                cmd.Parameters.Add(new OdbcParameter("SGCYLFIREDAMAGEBL", SgCylFireDamageBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLODORBL", SgCylOdorBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLBULGESBL", SgCylBulgesBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLACCURACYVERIFIEDBL", SgCylAccuracyVerifiedBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLROCFITTED2BL", SgCylROCFitted2Bl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLABRASIONSIN_N", SgCylAbrasionsIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLCONDITIONIN_N", SgCylConditionIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLEXTEXAMIN", SgCylExtExamIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLINTEXAMIN", SgCylIntExamIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLHYDROPASSBL", SgCylHydroPassBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLREPEATVISUALPASSBL", SgCylRepeatVisualPassBl));
                cmd.Parameters.Add(new OdbcParameter("SGCYLTHREADEXAMIN", SgCylThreadExamIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLHYDROPASSIN", SgCylHydroPassIn));
                cmd.Parameters.Add(new OdbcParameter("SGCYLREPEATVISUALPASSIN", SgCylRepeatVisualPassIn));
                // The key goes last because its ? is the last one in the statement. An object that
                // was never loaded or inserted has key 0 and matches only a row whose key is 0.
                cmd.Parameters.Add(new OdbcParameter("SGSERVICEBOOKINGITEMID", SgServiceBookingItemId));

                // Returns the number of rows changed, which is 0 when no row has this key, so
                // callers can detect a missing record from the count.
                return (cmd.ExecuteNonQuery());
            }
        }

        // Delete SGServiceBookingItem by SgServiceBookingItemId (PK)
        public static int DeleteById(int sbServiceBookingItemId) {

            // Like Insert and Update, there is no IsOpen check. Returns the count of deleted rows,
            // 0 when nothing matched.
            string sqlCmdStr = @"
                DELETE FROM T_SGServiceBookingItem 
                WHERE SGServiceBookingItemID = ?;";

            using (OdbcCommand cmd = new OdbcCommand(sqlCmdStr, EveDbController.Instance.Connection)) {

                cmd.Parameters.Add(new OdbcParameter("SGSERVICEBOOKINGITEMID", sbServiceBookingItemId));

                return (cmd.ExecuteNonQuery());
            }
        }


        // Delete ServiceBookingItem by PeriodCert Number (SgCylPeriodCertNoTx)
        public static int DeleteByPeriodCertNo(string sgCylPeriodCertNoTx) {

            // Deletes every row with a matching cert number, so the returned count can exceed 1
            // when several items share it. GetByPeriodCertNo returns only one of those rows.
            string sqlCmdStr = @"
                DELETE FROM T_SGServiceBookingItem 
                WHERE SgCylPeriodCertNoTx_N = ?;";

            using (OdbcCommand cmd = new OdbcCommand(sqlCmdStr, EveDbController.Instance.Connection)) {

                // The parameter name differs from the one GetByPeriodCertNo uses, which has no
                // effect because binding is positional.
                cmd.Parameters.Add(new OdbcParameter("SGCYLPERIODCERTNOTX", sgCylPeriodCertNoTx));

                return (cmd.ExecuteNonQuery());
            }
        }



        // Fields
        public string NameId;
        /// <summary>
        /// Zero until a getter loads a row or Insert fills it. Update and DeleteById match rows on
        /// this value.
        /// </summary>
        public int SgServiceBookingItemId;
        public int SgServiceBookingId;
        public int SgEquipmentId;
        public string SgCylPeriodCertNoTx;
        /// <summary>
        /// Date held as text. The constructor writes it as yyyy-MM-dd, and null or empty text is
        /// saved as NULL.
        /// </summary>
        public string SgActualStartDate;
        public string SgActualEndDate;
        public string SgFaultTx;
        public string SgActionTakenTx;
        public bool SgCylROCFittedBl;
        public string SgCylROCColorTx;
        public bool SgCylHydroBl;
        public string SgCylLastHydroTx;
        /// <summary>
        /// Filled by the constructor as yyyy-MM-dd HH:mm:ss text but never written back by Insert
        /// or Update.
        /// </summary>
        public string SgLastUpdatedDate;
        public bool SgCylBurstDiscBl;
        public string SgCylPaintConditionTx;
        public string SgCylPittingLocationTx;
        public string SgCylROCColor2Tx;
        public string SgCylThreadConditionTx;
        public string SgCylMPETx;
        public string SgCylBuretReadingTx;
        public string SgCylActionTakenTx;
        public bool SgCylFireDamageBl;
        public bool SgCylOdorBl;
        public bool SgCylBulgesBl;
        public bool SgCylAccuracyVerifiedBl;
        public bool SgCylROCFitted2Bl;
        /// <summary>
        /// Holds the column value rounded to a whole number by the constructor.
        /// </summary>
        public int SgCylAbrasionsIn;
        public int SgCylConditionIn;
        public int SgCylExtExamIn;
        public int SgCylIntExamIn;
        public bool SgCylHydroPassBl;
        public bool SgCylRepeatVisualPassBl;
        public int SgCylThreadExamIn;
        public int SgCylHydroPassIn;
        public int SgCylRepeatVisualPassIn;

    }
}
