/*
 * Binds managed code to two native libraries through P/Invoke: sx_ entries go to the library named
 * by SDELibrary and mostly report flags as short or int, while vs_ entries go to the one named by
 * SDEXLibrary and let the marshaller turn results into bool and string. Most table calls take no
 * table, record or handle argument, so what they act on is held inside the native library between
 * calls and depends on calls made before, such as sx_Use or sx_Select. The SQL and connection
 * entries instead carry an integer query or connection ID, created by vs_sql_InitQuery or
 * vs_con_InitConn, through each later call. Two parallel arrays map Apollo column types to DbType,
 * GetFieldType maps them to .NET types, and the internal sx_ string wrappers copy text from the
 * raw pointers that the nested ApiProxi imports return.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Data;


namespace Apollo
{
    /// <summary>
    /// Provides declarations and Globals for the Apollo API functions.
    /// </summary>
    public class ApolloAPI
    {
        /// <summary>
        /// Dll with the Sde functions.
        /// </summary>
        private const string SDELibrary = "Apollo9.dll";
        /// <summary>
        /// Dll with the SdeX functions.
        /// </summary>
        private const string SDEXLibrary = "ApolloInt9.dll";

        /// <summary>
        /// Every import in this class uses CharSet.Ansi, so each string argument goes out as a
        /// null-terminated ANSI copy in the current code page. ExactSpelling = true makes the
        /// runtime look up exactly this entry name and not try an A or W suffix. The library is
        /// loaded on the first call to any of its imports, not at startup. A missing file raises
        /// DllNotFoundException at that call, and a missing entry name raises
        /// EntryPointNotFoundException.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Append();
        /// <summary>
        /// The Ex form gives back a 16-bit result where sx_Append gives nothing. The declaration
        /// does not say what the value holds, so callers read it as the native code defines it.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_AppendEx();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_AppendBlank();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_AppendBlankEx();
        /// <summary>
        /// filename and scopeExpr are converted from UTF-16 to ANSI before the call. Characters the
        /// code page cannot represent may be replaced in the copy, which changes the path or
        /// expression the library actually receives.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_AppendFrom(string filename, short sourceType, string scopeExpr);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_BlobToFile(string fieldName, string filename);
        /// <summary>
        /// Flags from the sx_ imports come back as plain int or short. The vs_ twin, vs_Bof,
        /// declares bool, which the marshaller reads as a 4-byte value where any nonzero counts as
        /// true. To read this result the same way, test for nonzero rather than comparing with 1.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Bof();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Close();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_CloseAll();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_CloseIndexes();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Commit();
        /// <summary>
        /// Takes and returns a 32-bit value. vs_CommitLevel has the same signature, so a result
        /// from one can be passed to the other without conversion.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_CommitLevel(int newLevel);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_CopyFile(string toFileName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_CopyFileText(string cpTextFileName, short iFileType);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_CopyStructure(string cpFilename, string cpAlias);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_CopyStructureExtended(string cpFilename);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Count();
        /// <summary>
        /// Declared with int, where vs_CreateExec declares bool. Both arrive as 4-byte values, so
        /// the only difference is how the managed side sees the result.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_CreateExec();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_CreateField(string cpName, string cpType, short iLength, short iDecimals);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_CreateFrom(string cpFilename, string cpAlias, string cpStruFile, short iRdeType);
        /// <summary>
        /// iNumFields is a 16-bit signed value, so it cannot express more than 32767 fields. The Ex
        /// form adds a 32-bit uiMode that is passed unchanged.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_CreateNew(string cpFilename, string cpAlias, short iRdeType, short iNumFields);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_CreateNewEx(string cpFilename, string cpAlias, short iRdeType, short iNumFields, int uiMode);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_DbfDecrypt();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_DbfEncrypt();
        /// <summary>
        /// The int array is pinned and passed as a pointer to its first element, with no length
        /// argument. The library learns nothing about the array's size from this call, and whatever
        /// it writes lands directly in the managed array.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_DBRlockList(int[] vpVar);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Delete();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Deleted();
        /// <summary>
        /// Returns short, while sx_Eof and sx_Bof return int. The flag widths differ between these
        /// sx_ imports, so code that stores their results should not assume one type.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_Empty(string cpFieldName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Eof();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_ErrorLevel(short iErrorLevel);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_ErrorTest();
        /// <summary>
        /// The expression is sent as ANSI text. The result type follows the entry: int here, double
        /// for sx_EvalNumeric, short for sx_EvalTest. The string-valued sx_EvalString goes through
        /// ApiProxi because it returns a pointer.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_EvalLogical(string cpExpression);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern double sx_EvalNumeric(string cpExpression);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_EvalTest(string cpExpression);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_FieldCount();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_FieldDecimals(string cpFieldName);
        /// <summary>
        /// Field names are looked up as ANSI text and numbers come back as 16-bit values. The same
        /// short width is what sx_FieldName takes, so a result from here can be passed straight to
        /// that wrapper.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_FieldNum(string cpFieldName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_FieldOffset(string cpFieldName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_FieldWidth(string cpFieldName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_FilterAlias(string cpAliasName, string cpFieldName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Flock();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Found();
        /// <summary>
        /// The window handle is declared as a 32-bit int. A handle held as IntPtr must be converted
        /// to int before this call.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_GetBitMap(string cpFieldName, int hwnd);
        /// <summary>
        /// The byte array is pinned and its address is passed with no size, so the call itself
        /// gives the library no bound on how much it may write. sx_PutBlob, by contrast, takes an
        /// explicit lSize.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_GetBlob(string cpFieldName, byte[] vpVar);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_GetBlobLength(string cpFieldName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_GetDateFormat();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_GetDateJulian(string cpFieldName);
        /// <summary>
        /// Numeric field values cross as 64-bit doubles. sx_PutDouble takes the same type, so
        /// reading and writing back a value loses nothing at this boundary.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern double sx_GetDouble(string cpFieldName);
        /// <summary>
        /// Returns a 16-bit value. sx_PutInteger and vs_GetInteger also use short, but
        /// vs_PutInteger takes int, so the two libraries differ in the width they expect for this
        /// kind of value.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_GetInteger(string cpFieldName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_GetLogical(string cpFieldName);
        /// <summary>
        /// The long read and write, sx_GetLong and sx_PutLong, use 32-bit int. Values outside int
        /// range cannot pass through them.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_GetLong(string cpFieldName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_GetQueryBit(int lRecNum);
        /// <summary>
        /// The record buffer is pinned and passed by address with no length. sx_RecSize reports a
        /// size as int, and the array given here must match what the library writes for the current
        /// record.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_GetRecord(byte[] cpRecord);
        /// <summary>
        /// Record numbers in these imports are 32-bit signed ints. This holds for sx_Go, sx_RecNo,
        /// sx_Locked, sx_Rlock, sx_Unlock and the query and filter bit calls.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Go(int lRecNum);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_GoBottom();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_GoTop();
        /// <summary>
        /// bDescend is a 32-bit int here, while vs_Index declares bool. The marshaller sends that
        /// bool as a 4-byte value, 1 for true and 0 for false, so both forms present an int-sized
        /// flag to native code.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_Index(string cpFilename, string cpExpr, short iOption, int bDescend, string cpCondition);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_IndexClose();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_IndexFlip();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_IndexOpen(string cpFilename);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_IndexOrd();
        /// <summary>
        /// Like sx_Index, but with an extra tag name argument. All four strings are converted to
        /// ANSI, and iOption is a 16-bit value passed unchanged.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_IndexTag(string cpFilename, string cpTagName, string cpExpr, short iOption, int bDescend, string cpCondition);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_IndexType();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_IsEncrypted(short iFileOrRec);
        /// <summary>
        /// Returns int in both libraries: vs_IsNull also declares int rather than bool. Callers of
        /// either should treat the result as a number.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_IsNull(string sFieldName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_KeyAdd(string cpTagName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_KeyDrop(string cpTagName);
        /// <summary>
        /// iDirection is 16-bit and bContinue is a 32-bit int flag. In vs_Locate, bContinue is a
        /// bool that is marshalled to the same 4-byte width.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Locate(string cpExpression, short iDirection, int bContinue);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_LockCount();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Locked(int lRecNum);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_OpenMode();
        /// <summary>
        /// The order position is exchanged as a double in both directions. sx_OrderPosSet takes the
        /// same type, so a value read here can be written back unchanged.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern double sx_OrderPosGet();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_OrderPosSet(double dPosition);
        /// <summary>
        /// Tag focus is set by name and returns a 16-bit value. sx_SetOrder selects by 16-bit
        /// number instead.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_OrdSetFocus(string cpTagName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_OrderRecNo();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Pack();
        /// <summary>
        /// lSize is passed on unchanged and is not compared with vpData.Length here. The caller
        /// keeps the two consistent.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_PutBlob(string cpFieldName, byte[] vpData, int lSize);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_PutRecord(byte[] cpRecord);
        /// <summary>
        /// Both the field name and the value are converted to ANSI. Characters the code page cannot
        /// represent may be replaced before the library stores them.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_PutString(string cpFieldName, string vpData);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_PutDateString(string cpFieldName, string vpData);
        /// <summary>
        /// Takes a 16-bit value. The vs_ counterpart takes a 32-bit int, so code that switches
        /// between the two libraries must adjust the argument type.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_PutInteger(string cpFieldName, short vpData);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_PutLong(string cpFieldName, int vpData);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_PutDouble(string cpFieldName, double vpData);
        /// <summary>
        /// The logical value is passed as a 16-bit short. vs_PutLogical takes a bool, which the
        /// marshaller sends as a 4-byte value.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_PutLogical(string cpFieldName, short vpData);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_PutMemo(string cpFieldName, string vpData);
        /// <summary>
        /// The query expression goes out as ANSI text and the result comes back as int.
        /// sx_QueryRecCount and sx_QueryTest, declared with it, take no query handle, so they work
        /// on whatever query state the library holds.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Query(string cpExpression);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_QueryRecCount();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_QueryTest(string cpExpression);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Recall();
        /// <summary>
        /// Record count and size come back as 32-bit ints. A table larger than int.MaxValue records
        /// cannot be described by this import.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RecCount();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RecNo();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RecSize();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Reindex();
        /// <summary>
        /// The value travels as raw bytes with a separate 16-bit type code, so the caller builds
        /// the byte layout that iDataType calls for. The array is pinned and passed with no length.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Replace(string cpFieldName, short iDataType, byte[] vpData);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Rlock(int lRecNum);
        /// <summary>
        /// Filter handles here are 16-bit shorts. sx_RYOFilterCreate and sx_RYOFilterCopy return
        /// short, and the other RYOFilter imports take a short iFilterHandle, so a value from the
        /// first two has the type the rest expect.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RYOFilterActivate(short iFilterHandle, short iintOperation);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_RYOFilterCopy();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_RYOFilterCreate();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RYOFilterDestroy(short iFilterHandle);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RYOFilterGetBit(short iFilterHandle, int lRecNo);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RYOFilterRestore(string cpFilename);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RYOFilterSave(short iFilterHandle, string cpFilename);
        /// <summary>
        /// iOnOrOff is a 16-bit short here and a bool in vs_RYOFilterSetBit. The two ends of the
        /// same operation take different managed types.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RYOFilterSetBit(short iFilterHandle, int lRecNo, short iOnOrOff);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RYOKeyAdd(string cpTagName, string cpKey);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_RYOKeyDrop(string cpTagName);
        /// <summary>
        /// The key value is sent as an ANSI string and the result comes back as int. vs_Seek
        /// declares bool for the same result.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_Seek(string cpKeyValue);
        /// <summary>
        /// The key is converted from UTF-16 to ANSI before the call, so the bytes the library sees
        /// are the code-page encoding of the string, not its .NET chars. iLength is passed as is
        /// and is not checked against that encoding.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_SeekBin(string cpKeyValue, short iLength);
        /// <summary>
        /// Takes and returns a 16-bit area number. sx_WorkArea and sx_TagArea also return short, so
        /// their results can be passed here directly.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_Select(short uiBaseArea);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetCentury(short iValue);
        /// <summary>
        /// The flag arguments bResetPrev and bOem are 16-bit shorts, and lReserved is a short
        /// despite its prefix. The two symbol sets go out as ANSI strings.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_SetCollationRule(short lRuleType, string cpSrcSymbSet,
                                     string cpDstSymbSet, short bResetPrev,
                                     short bOem, short lReserved);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetDateFormat(short uiDateType);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetDeleted(short uiDeleted);
        /// <summary>
        /// The base year is passed as a 16-bit value, which easily covers four-digit years.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_SetEpoch(short iBaseYear);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetErrorHook(short uiErrorHook);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetExact(short uiOnOff);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetFilter(string cpExpression);
        /// <summary>
        /// The gauge window handle is declared as a 32-bit int, like hwnd in sx_GetBitMap.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetGaugeHook(int hwndGauge);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_SetHandles(short iNumHandles);
        /// <summary>
        /// iSeconds is a signed 16-bit value, so the longest timeout this import can express is
        /// 32767 seconds, about nine hours.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetLockTimeout(short iSeconds);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_SetMemoBlockSize(short iBlockSize);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_SetOrder(short iIndex);
        /// <summary>
        /// The key goes out as ANSI text, with the same code-page conversion as other string
        /// arguments. vs_SetPassword has the same signature.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetPassword(string cpEncodeKey);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetQueryBit(int lRecNum, int bValue);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetRelation(short uiChildArea, string cpKeyExpr);
        /// <summary>
        /// Both bounds are sent as ANSI strings. A scope on a numeric or date key therefore has to
        /// be given in text form.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_SetScope(string cpLowVal, string cpHighVal);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetSoftSeek(short uiOnOff);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetStringType(short uiStringType);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetTranslate(short uiOnOff);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetTurboRead(short uiOnOff);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Skip(int lNumRecs);
        /// <summary>
        /// The first argument is an unsigned 16-bit value, unlike the signed short used for most
        /// other 16-bit parameters here. vpData is a 32-bit int, so a value wider than that, such
        /// as a 64-bit pointer, cannot be passed through it.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_SysProp(UInt16 uiOnOff, int vpData);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_TagArea(string cpTagName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Unlock(int lRecNum);
        /// <summary>
        /// Open mode and driver type are 16-bit codes passed unchanged. The short result has the
        /// type sx_Select takes.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_Use(string cpFilename, string cpAlias, short iOpenMode, short iRdeType);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_WorkArea(string cpAlias);
        /// <summary>
        /// Takes no arguments and returns nothing, so it acts on whatever table the library
        /// currently has selected.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_Zap();
        /// <summary>
        /// These two take no arguments and switch the collation that the library uses. The block
        /// comment further down gives the order to combine them with sx_SetCollationRule.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetSystemCollation();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetMachineCollation();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_AddDudenCollation();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_AddEtecCollation();
        /// <summary>
        /// Returns the key length as a 16-bit value for the order the library currently has in
        /// focus, because no tag is named.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short sx_KeyLength();
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int sx_TagDelete(string cpTagName);
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_SetUDFPath(string cpTagName);

        /// <summary>
        /// The marshaller gives the library a native buffer sized from the builder's Capacity and
        /// copies the text back after the call. uiMaxPathLen is passed separately, so it should not
        /// exceed the Capacity the caller set.
        /// </summary>
        [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void sx_GetUDFPath([MarshalAs(UnmanagedType.LPStr)] StringBuilder cpTagName, short uiMaxPathLen);


        /// <summary>
        /// With a string return type, the marshaller copies the returned char* and then frees it
        /// with CoTaskMemFree. The sx_ text functions instead go through ApiProxi as IntPtr and are
        /// copied without being freed.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_Alias(short uiWorkArea);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Append();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_AppendEx();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_AppendBlank();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_AppendBlankEx();
        /// <summary>
        /// The vs_ forms of these table calls mostly declare bool where the sx_ forms use short or
        /// int. The marshaller reads such a bool as a 4-byte value, where any nonzero counts as
        /// true.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_AppendFrom(string cpFilename, short iSourceType, string cpScopeExpr);
        /// <summary>
        /// Returns text through the marshaller, which copies and frees it. ApolloAPI.sx_BaseDate
        /// gets its text from the sx_ library without freeing it.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_BaseDate();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_BaseName();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_BlobToFile(string cpFieldName, string cpFilename);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_Bof();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Close();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_CloseAll();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_CloseIndexes();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Commit();
        /// <summary>
        /// Same 32-bit in and out as sx_CommitLevel.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_CommitLevel(int newLevel);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_CopyFile(string cpToFileName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_CopyFileText(string cpTextFileName, short iFileType);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_CopyStructure(string cpFilename, string cpAlias);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_CopyStructureExtended(string cpFilename);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_Count();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_CreateExec();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_CreateField(string cpName, string cpType, short iLength, short iDecimals);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_CreateFrom(string cpFilename, string cpAlias, string cpStruFile, short iRdeType);
        /// <summary>
        /// Like sx_CreateNew: field count and driver type are 16-bit, and the short result is
        /// returned unchanged.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_CreateNew(string cpFilename, string cpAlias, short iRdeType, short iNumFields);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_CreateNewEx(string cpFilename, string cpAlias, short iRdeType, short iNumFields, int uiMode);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_DbfDecrypt();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_DbfEncrypt();
        /// <summary>
        /// Filter text arrives as a marshalled string. For the sx_ side, the equivalent is the
        /// sx_DBFilter wrapper, which copies from a pointer.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_DBFilter();
        /// <summary>
        /// As with sx_DBRlockList, the array is pinned and passed with no length, so its size is
        /// not conveyed by this call.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_DBRlockList(int[] vpVar);
        /// <summary>
        /// Returned as a raw pointer, which lets a fixed number of bytes be read, zero bytes
        /// included, as TakeServerText does, instead of stopping at the first zero as a string
        /// return would.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern IntPtr vs_Decrypt(string cpBuffer, string cpPassword, int iBuffLen);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Delete();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_Deleted();
        /// <summary>
        /// Key text goes in as ANSI and comes back as a marshalled string. The result is cut at its
        /// first zero byte, since a string return is read up to the terminator.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_Descend(string cpKeyString);
        /// <summary>
        /// Appears only on the vs_ side. It takes no arguments, so it acts on the current record of
        /// whatever table the library has selected.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Edit();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_Empty(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_Eof();
        /// <summary>
        /// Same pointer return as vs_Decrypt, so the caller chooses how many bytes to read and
        /// takes responsibility for the memory.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern IntPtr vs_Encrypt(string cpBuffer, string cpPassword, int iBuffLen);
        /// <summary>
        /// The error level is exchanged as a 16-bit value in both directions, as in sx_ErrorLevel.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_ErrorLevel(short iErrorLevel);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_ErrorTest();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_EvalLogical(string cpExpression);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern double vs_EvalNumeric(string cpExpression);
        /// <summary>
        /// Only the vs_ side returns an evaluated string directly. The sx_ side reaches the same
        /// entry name through ApiProxi and a pointer copy.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_EvalString(string cpExpression);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_EvalTest(string cpExpression);
        /// <summary>
        /// These three take a path as ANSI text and return a marshalled string, which is copied and
        /// freed by the marshaller.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_ExtractFileName(string s);	// path-string
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_ExtractFilePath(string s);	// " "
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_ExtractFileTitle(string s);	// " "
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_FieldCount();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_FieldDecimals(string cpFieldName);
        /// <summary>
        /// The field number is 16-bit, matching what vs_FieldNum and vs_FieldCount return.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_FieldName(short uiFieldNum);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_FieldNum(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_FieldOffset(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_FieldType(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_FieldWidth(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_FilterAlias(string cpAliasName, string cpFieldName);
        /// <summary>
        /// hwnd is a 32-bit int and iHasIndexList a 16-bit flag. The dialog result is returned as a
        /// marshalled string.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_FilterDlg(int hwnd, string cpExpr, string cpCaption, short iHasIndexList);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_Flock();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_Found();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_GetBitMap(string cpFieldName, int hwnd);
        /// <summary>
        /// The buffer is pinned and passed with no size, as in sx_GetBlob. vs_GetBlobLength gives a
        /// length by field name as int.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_GetBlob(string cpFieldName, byte[] vpVar);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_GetBlobLength(string cpFieldName);
        /// <summary>
        /// Declared to return a string, so the result is read up to its first zero byte and freed
        /// by the marshaller.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_GetByte(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_GetDateFormat();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_GetDateJulian(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_GetDateString(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern double vs_GetDouble(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_GetInteger(string cpFieldName);
        /// <summary>
        /// Returns bool, where sx_GetLogical returns short. The marshaller reads a 4-byte value and
        /// maps any nonzero to true.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_GetLogical(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_GetLong(string cpFieldName);
        /// <summary>
        /// LineWidth is a 16-bit value passed unchanged. The memo text comes back as a marshalled
        /// string.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_GetMemo(string cpFieldName, short LineWidth);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_GetQueryBit(int lRecNum);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_GetRecord(byte[] cpRecord);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_GetScope(short iWhichScope);
        /// <summary>
        /// The text is written into a native buffer sized from the builder's Capacity and copied
        /// back into the builder. Len is passed separately and is not compared with that Capacity
        /// here, so the caller keeps Len within it.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_GetString(string cpFieldName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder Value, int Len);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_GetSystemCharOrder();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_GetSystemLocale();
        /// <summary>
        /// Declared to return a string, so the value the library gives arrives as text and is freed
        /// by the marshaller.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_GetVariant(string cpFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Go(int lRecNum);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_GoBottom();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_GoTop();
        /// <summary>
        /// bDescend is a bool here and an int in sx_Index. Both reach native code as 4-byte values.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_Index(string cpFilename, string cpExpr, short iOption, bool bDescend, string cpCondition);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_IndexClose();
        /// <summary>
        /// Index information comes back as marshalled strings in this group: condition, key, key
        /// field and name.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_IndexCondition();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_IndexFlip();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_IndexKey();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_IndexKeyField();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_IndexName(short iIndex);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_IndexOpen(string cpFilename);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_IndexOrd();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_IndexTag(string cpFilename, string cpTagName, string cpExpr, short iOption, bool bDescend, string cpCondition);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_IndexType();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_IsEncrypted(short iFileOrRec);
        /// <summary>
        /// Returns int rather than bool, unlike most vs_ flag functions, so the result should be
        /// tested as a number.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_IsNull(string sFieldName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_KeyAdd(string cpTagName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_KeyData();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_KeyDrop(string cpTagName);
        /// <summary>
        /// bContinue is marshalled as a 4-byte BOOL and the result is an int, matching the
        /// sx_Locate layout.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_Locate(string cpExpression, short iDirection, bool bContinue);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_LockCount();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_Locked(int lRecNum);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_OpenMode();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern double vs_OrderPosGet();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_OrderPosSet(double dPosition);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_OrdSetFocus(string cpTagName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_OrderRecNo();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Pack();
        /// <summary>
        /// As with sx_PutBlob, lSize is passed as given and is not compared with the array length
        /// here.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_PutBlob(string cpFieldName, byte[] vpData, int lSize);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_PutRecord(byte[] cpRecord);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_PutString(string cpFieldName, string vpData);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_PutDateString(string cpFieldName, string vpData);
        /// <summary>
        /// Takes a 32-bit int, while sx_PutInteger takes a short and vs_GetInteger returns a short.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_PutInteger(string cpFieldName, int vpData);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_PutDouble(string cpFieldName, double vpData);
        /// <summary>
        /// The bool is sent as a 4-byte value, 1 or 0. sx_PutLogical takes a 16-bit short for the
        /// same purpose.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_PutLogical(string cpFieldName, bool vpData);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_PutMemo(string cpFieldName, string vpData);
        /// <summary>
        /// The query result is an int, and the count and test functions that follow also take no
        /// query handle, as in the sx_ form.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_Query(string cpExpression);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_QueryRecCount();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_QueryTest(string cpExpression);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Recall();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_RecCount();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_RecNo();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_RecSize();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Reindex();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_Rlock(int lRecNum);
        /// <summary>
        /// Filter handles are 16-bit here as well. Activate, destroy, get, save and set take the
        /// short that vs_RYOFilterCreate or vs_RYOFilterCopy return.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_RYOFilterActivate(short iFilterHandle, short iintOperation);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_RYOFilterCopy();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_RYOFilterCreate();
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_RYOFilterDestroy(short iFilterHandle);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_RYOFilterGetBit(short iFilterHandle, int lRecNo);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_RYOFilterRestore(string cpFilename);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_RYOFilterSave(short iFilterHandle, string cpFilename);
        /// <summary>
        /// iOnOrOff is a bool here and a short in sx_RYOFilterSetBit.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_RYOFilterSetBit(short iFilterHandle, int lRecNo, bool iOnOrOff);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_RYOKeyAdd(string cpTagName, string cpKey);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_RYOKeyDrop(string cpTagName);
        /// <summary>
        /// Returns bool where sx_Seek returns int. Both are read from a 4-byte result.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_Seek(string cpKeyValue);
        /// <summary>
        /// Unlike sx_SeekBin, which returns short, this returns a bool read as a 4-byte value. The
        /// key is ANSI-converted before iLength is applied by the library.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_SeekBin(string cpKeyValue, short iLength);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_Select(short uiBaseArea);
        /// <summary>
        /// The on/off switches in this part of the vs_ group take bool, marshalled as a 4-byte 1 or
        /// 0, where the sx_ forms take 16-bit shorts.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetCentury(bool iValue);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_SetCollationRule(short lRuleType, string cpSrcSymbSet,
                                     string cpDstSymbSet, short bResetPrev,
                                     short bOem, short lReserved);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetDateFormat(short uiDateType);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetDeleted(bool uiDeleted);
        /// <summary>
        /// The base year is a 16-bit value, as in sx_SetEpoch.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_SetEpoch(short iBaseYear);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetErrorHook(short uiErrorHook);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetExact(bool uiOnOff);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetFilter(string cpExpression);
        /// <summary>
        /// The gauge handle is a 32-bit int, as in sx_SetGaugeHook.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetGaugeHook(int hwndGauge);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_SetHandles(short iNumHandles);
        /// <summary>
        /// As with sx_SetLockTimeout, a 16-bit signed count caps the timeout at 32767 seconds.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetLockTimeout(short iSeconds);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_SetMemoBlockSize(short iBlockSize);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_SetOrder(short iIndex);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetPassword(string cpEncodeKey);
        /// <summary>
        /// bValue is a bool here and an int in sx_SetQueryBit. Both reach native code as 4-byte
        /// values.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetQueryBit(int lRecNum, bool bValue);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetRelation(short uiChildArea, string cpKeyExpr);
        /// <summary>
        /// Both bounds are ANSI strings and the result is a bool read as a 4-byte value.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_SetScope(string cpLowVal, string cpHighVal);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetSoftSeek(bool uiOnOff);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetStringType(short uiStringType);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetTranslate(bool uiOnOff);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetTurboRead(bool uiOnOff);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Skip(int lNumRecs);
        /// <summary>
        /// Same widths as sx_SysProp: an unsigned 16-bit selector and a 32-bit data value.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_SysProp(UInt16 uiOnOff, int vpData);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_TagArea(string cpTagName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_TagName(short iIndex);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Unlock(int lRecNum);
        /// <summary>
        /// Opens a table by file name and alias with 16-bit mode and driver codes. The short result
        /// has the type vs_Select takes.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_Use(string cpFilename, string cpAlias, short iOpenMode, short iRdeType);
        //  Added to use .net Remoting
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_UseDotNet(string cpFileName, string cpAlias, short iOpenMode, short iRdeType, string ConnectionHost, string ConnectionUser, string ConnectionPassword, int ConnectionPort, short AccessMethod);
        /// <summary>
        /// Returns version text as a marshalled string.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_Version();
        /// <summary>
        /// Takes an alias and returns a 16-bit area number, the same type vs_Select and vs_TagArea
        /// use.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_WorkArea(string cpAlias);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_Zap();

        /// <summary>
        /// Returns the key length as short for the order in focus, since no tag is named.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_KeyLength();
        /// <summary>
        /// Deleting a tag by name gives a bool here and an int in sx_TagDelete.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_TagDelete(string cpTagName);
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetUDFPath(string cpTagName);
        /// <summary>
        /// As with sx_GetUDFPath, the buffer size comes from the builder's Capacity, and
        /// uiMaxPathLen is passed separately without a check against it.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_GetUDFPath([MarshalAs(UnmanagedType.LPStr)] StringBuilder cpTagName, short uiMaxPathLen);

        // add for Reporting Server configuration
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetApolloConnection(int SDEID, int ConnID);

        //*****************************SX_COLLATION *******************************
        /*  Node: call sx_SetCollationRule() in this specified order below:
         *  1. specify collation rule(s) that will replace the ramSEE internal-,
         *     or the system-collation (if RAM_SYSCOLLATION is defined).
         *     Please refer to sx_SetCollationRule() for further information.
         *  2. add external collation(s) (if needed) by calling sx_AddDudenCollation()
         *     and/or sx_AddEtecCollation().
         *  3. specify additional collation rule(s) that apply aferwards.
         *  Alternatively, after calling sx_SetSystemCollation() or sx_SetMachineCollation()
         *  to replace the ramSEE internal-collation by the appropriate one, call
         *  sx_AddDudenCollation() and/or sx_AddEtecCollation() (if needed) and then
         *  specify alternative collation rule(s) that will apply afterwards.
         */

        /// <summary>
        /// Replace the internal collation by the system collation
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetSystemCollation();
        /// <summary>
        /// Replace the internal collation by the machine collation
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_SetMachineCollation();
        /// <summary>
        /// Add Duden collation
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_AddDudenCollation();
        /// <summary>
        /// Add Etec collation
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_AddEtecCollation();

        //*****************************SQL*****************************

        /// <summary>
        /// Sql - Create query
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_InitQuery();
        /// <summary>
        /// Close and unload query
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_UnInitQuery(int QueryID);
        /// <summary>
        /// Execute query
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_Open(int QueryID, out string ErrorMsg);
        /// <summary>
        /// Executes an SQL statement that doesn't return records
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_ExecSQL(int QueryID, out string ErrorMsg);
        /// <summary>
        /// Closes a query
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_Close(int QueryID);

        /// <summary>
        /// Set DatabaseName
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetDatabaseName(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pVal);
        /// <summary>
        /// Get DatabaseName
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_sql_GetDatabaseName(int QueryID);
        /// <summary>
        /// Get SQL - Statement
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_sql_GetSQL(int QueryID);
        /// <summary>
        /// Set SQL - Statement
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetSQL(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string cpCmdText);
        /// <summary>
        /// Detects if the pointer is at end of file
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_sql_Eof(int QueryID);
        /// <summary>
        /// Detects if the pointer is at beginning of file
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_sql_Bof(int QueryID);
        /// <summary>
        /// Retrieves the value in the current record, as a string value
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_GetString(int QueryID, int FieldNo, [MarshalAs(UnmanagedType.LPStr)]StringBuilder Value, int Len);
        /// <summary>
        /// Retrieves the value in the current record, as an integer value
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_GetInteger(int QueryID, int FieldNo);
        /// <summary>
        /// Retrieves the value in the current record, as a float value
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern double vs_sql_GetDouble(int QueryID, int FieldNo);
        /// <summary>
        /// Retrieves the value in the current record, as a boolean value
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_sql_GetBoolean(int QueryID, int FieldNo);
        /// <summary>
        /// Retrieves the value in the current record, as date value
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern long vs_sql_GetDate(int QueryID, int FieldNo);
        /// <summary>
        /// Read the byte count of the blob field
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_GetBlobLength(int QueryID, int FieldNo);
        /// <summary>
        /// Read the blob data
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_GetBlob(int QueryID, int FieldNo, byte[] Buffer, int Size);
        /// <summary>
        /// Read the memo field
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_GetMemo(int QueryID, int FieldNo, [MarshalAs(UnmanagedType.LPStr)]StringBuilder memPtr, int iMemoLen);
        /// <summary>
        /// Moves a cursor to an offset relative to the currentcursor position
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_MoveBy(int QueryID, int iVal);
        /// <summary>
        /// Moves a cursor to the first record in a query
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_MoveFirst(int QueryID);
        /// <summary>
        /// Moves a cursor to the last record in a query
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_MoveLast(int QueryID);
        /// <summary>
        /// Moves a cursor to the next record in a query
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_MoveNext(int QueryID);
        /// <summary>
        /// Moves a cursor to the previous record in a dataset
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_MovePrevious(int QueryID);
        /// <summary>
        /// Advances the cursor by one, moving past the end of the file if necessary.
        /// Differes from sql_MoveNext because it returns EOF = true if it is on last record.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_Next(int QueryID);
        /// <summary>
        /// Moves the cursor to the last record in the file
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_Last(int QueryID);
        /// <summary>
        /// Moves the cursor to the first record in the file
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_First(int QueryID);
        /// <summary>
        /// Moves the cursor to the previous record in the file
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_Prior(int QueryID);
        /// <summary>
        /// Retrieves the number of fields
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_FieldCount(int QueryID);
        /// <summary>
        /// Retrieves a specified field name
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_FieldName(int QueryID, int No, [MarshalAs(UnmanagedType.LPStr)]StringBuilder strPtr, int iStrLen);
        /// <summary>
        /// Retrieves a specified field type
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_FieldType(int QueryID, int No, [MarshalAs(UnmanagedType.LPStr)]StringBuilder strPtr);
        /// <summary>
        /// Retrieves a specified field width
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_FieldWidth(int QueryID, int No);
        /// <summary>
        /// Determines the amount of records that are received together
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_GetFetchCount(int QueryID);
        /// <summary>
        /// Determines the amount of records that are received together
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetFetchCount(int QueryID, int iVal);
        /// <summary>
        /// Determines the direct access method. ramSEE optimised access is generally faster. However it cuts the unique index property to an alphanumeric ASCII 32 to 128 sequence of max 100 bytes
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_sql_GetAccessMethod(int QueryID);
        /// <summary>
        /// Determines the direct access method. ramSEE optimised access is generally faster. However it cuts the unique index property to an alphanumeric ASCII 32 to 128 sequence of max 100 bytes
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetAccessMethod(int QueryID, short iVal);
        /// <summary>
        /// Determines which Apollo connection is used by a TApolloQuery
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_GetApolloConnection(int QueryID);
        /// <summary>
        /// Determines which Apollo connection is used by a TApolloQuery
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetApolloConnection(int QueryID, int ConnID);
        /// <summary>
        /// Determines the number of records in a query
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_RecCount(int QueryID);
        /// <summary>
        /// Determines the record size in a query
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_RecSize(int QueryID);
        /// <summary>
        /// Returns the current record number of the cursor
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_GetRecNo(int QueryID);
        /// <summary>
        /// Sets the current record number of the cursor
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetRecNo(int QueryID, int iVal);
        /// <summary>
        /// Sql - Set a parameter to NULL
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetParamNull(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName);
        /// <summary>
        /// Sql - Set a parameter to blob
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetParamBlob(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName, byte[] pVal, int iSize);
        /// <summary>
        /// Sql - Set a parameter to date
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetParamDate(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName, long iVal);
        /// <summary>
        /// Sql - Set a parameter to string
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetParamString(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName, [MarshalAs(UnmanagedType.LPStr)]string pVal);
        /// <summary>
        /// Sql - Set a parameter to boolean
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetParamBoolean(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName, bool bVal);
        /// <summary>
        /// Sql - Set a parameter to integer
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetParamInteger(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName, int pVal);
        /// <summary>
        /// Sql - Set a parameter to float
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetParamFloat(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName, double bVal);
        /// <summary>
        /// Sql - Gets parameter value as string
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_sql_GetParamString(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName);
        /// <summary>
        /// Sql - Gets parameter value as boolean
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_sql_GetParamBoolean(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName);
        /// <summary>
        /// Sql - Gets parameter value as integer
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_sql_GetParamInteger(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName);
        /// <summary>
        /// Sql - Gets parameter value as float
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern double vs_sql_GetParamFloat(int QueryID, [MarshalAs(UnmanagedType.LPStr)]string pName);

        /// <summary>
        /// Get Databasedefinitionfile's password
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_sql_GetPassword();
        /// <summary>
        /// Set Databasedefinitionfile's password
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetPassword([MarshalAs(UnmanagedType.LPStr)]string sVal);

        /// <summary>
        /// Add table to databaseconfigfile
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_AddTable(int QueryID, String pTableName, String pAlias, short pTableType, String Password, short bSetTranslate, String pIndexes);
        /// <summary>
        /// Clear DatabaseconfigFile
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_ClearTableList(int QueryID);
        /// <summary>
        /// Read the table type
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern short vs_sql_GetTableType(int QueryID);
        /// <summary>
        /// Set the table type
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetTableType(int QueryID, short iVal);
        /// <summary>
        /// sql - Get visibility of deleted records
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_sql_GetDeleted(int QueryID);
        /// <summary>
        /// sql - Enable or disable visibility of deletec records.
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_sql_SetDeleted(int QueryID, bool Deleted);

        //******************************************************CONNECTION****************************************

        /// <summary>
        /// Create connection
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_con_InitConn();
        /// <summary>
        /// Close and unload connection
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_con_UnInitConn(int ConnID);
        /// <summary>
        /// Get Host
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_con_GetHost(int ConnID);
        /// <summary>
        /// Set Host
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_con_SetHost(int QueryID, [MarshalAs(UnmanagedType.LPStr)]StringBuilder cpHost);
        /// <summary>
        /// Get User
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_con_GetUser(int ConnID);
        /// <summary>
        /// Set User
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_con_SetUser(int QueryID, [MarshalAs(UnmanagedType.LPStr)]StringBuilder cpUser);
        /// <summary>
        /// Get Password
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_con_GetPassword(int ConnID);
        /// <summary>
        /// SetPassword
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_con_SetPassword(int QueryID, [MarshalAs(UnmanagedType.LPStr)]StringBuilder cpPassword);
        /// <summary>
        /// Get ServerName
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_con_GetServerName(int ConnID);
        /// <summary>
        /// SetServerName
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_con_SetServerName(int QueryID, [MarshalAs(UnmanagedType.LPStr)]StringBuilder cpServerName);
        /// <summary>
        /// Get GroupName
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern string vs_con_GetGroupName(int ConnID);
        /// <summary>
        /// SetGroupName
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_con_SetGroupName(int QueryID, [MarshalAs(UnmanagedType.LPStr)]StringBuilder cpGroupName);
        /// <summary>
        /// Get Port
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int vs_con_GetPort(int ConnID);
        /// <summary>
        /// Set Port
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_con_SetPort(int QueryID, int iPort);
        /// <summary>
        /// Set Active flag
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern void vs_con_SetActive(int QueryID, bool uiOnOff);

        /// <summary>
        /// Get Active flag
        /// </summary>
        [DllImport(SDEXLibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool vs_con_GetActive(int QueryID);

        /// <summary>
        /// Constructor
        /// sets always stringtype 1
        /// </summary>
        private ApolloAPI()
        {
            // The constructor is private, so other classes cannot create an instance. Since every
            // member of ApolloAPI is static, using them does not pass through here.
            sx_SetStringType(1);
        }
        /// <summary>
        /// The Apollo/DB-Types
        /// </summary>
        public static DbType[] VDBTypes ={ DbType.StringFixedLength,
									    	    DbType.Double,
										        DbType.Date,
										  		DbType.Double,
										  		DbType.Int32,
										  		DbType.Boolean,
										  		DbType.Binary,
										  		DbType.Binary };
        /// <summary>
        /// The Apollo/SdeX - DB-Types
        /// </summary>
        public static Array ApolloIntDBType = new ApolloDBType[] { ApolloDBType.Character, ApolloDBType.Numeric, ApolloDBType.Date, ApolloDBType.Float, ApolloDBType.Integer, ApolloDBType.Boolean, ApolloDBType.Memo, ApolloDBType.Blob };

        /// <summary>
        /// Converts an Apollo column type to the matching DbType
        /// </summary>
        public static DbType ApolloDBTypeToDbType(ApolloDBType type)
        {
            // The lookup is positional. VDBTypes[i] pairs with ApolloIntDBType[i], which lists the
            // types in the order VDBTypes is written in. A value not found gives index -1, and
            // indexing with it throws IndexOutOfRangeException.
            return VDBTypes[Array.IndexOf(ApolloIntDBType, type)];
        }

        /// <summary>
        /// Converts a DbType to the matching Apollo column type
        /// </summary>
        public static ApolloDBType DbTypeToApolloDBType(DbType type)
        {
            // Array.IndexOf returns the first match, so DbType.Double, listed at positions 1 and 3
            // of VDBTypes, gives Numeric rather than Float, and DbType.Binary, at 6 and 7, gives
            // Memo rather than Blob. A DbType absent from VDBTypes, such as DbType.String or
            // DbType.Int64, gives -1, and GetValue(-1) throws IndexOutOfRangeException. Float sent
            // to ApolloDBTypeToDbType and back through here returns Numeric.
            return (ApolloDBType)ApolloIntDBType.GetValue(Array.IndexOf<DbType>(VDBTypes, type));
        }

        /// <summary>
        /// Returns the .NET type used for an Apollo column type
        /// </summary>
        public static Type GetFieldType(ApolloDBType colType)
        {
            // This mapping is kept apart from VDBTypes. Memo gives typeof(string) here, while
            // ApolloDBTypeToDbType gives DbType.Binary for it, so the two lookups are not
            // interchangeable.
            switch (colType)
            {
                // Character and Memo both hold text, so both map to string.
                case ApolloDBType.Character:
                    return typeof(string);
                case ApolloDBType.Memo:
                    return typeof(string);
                // Numeric and Float both map to double, just as VDBTypes pairs both with
                // DbType.Double.
                case ApolloDBType.Numeric:
                    return typeof(double);
                // Integer maps to int, the .NET type behind DbType.Int32 in VDBTypes.
                case ApolloDBType.Integer:
                    return typeof(int);
                case ApolloDBType.Float:
                    return typeof(double);
                // Date maps to DateTime. The declarations here return it in other forms, such as a
                // Julian int from sx_GetDateJulian or a date string.
                case ApolloDBType.Date:
                    return typeof(DateTime);
                case ApolloDBType.Boolean:
                    return typeof(bool);
                // Blob maps to typeof(Array), the abstract base of all arrays, not typeof(byte[]).
                // A test such as t == typeof(byte[]) is false for this result.
                case ApolloDBType.Blob:
                    return typeof(Array);
                // Any value not named above, including an integer cast to ApolloDBType, is treated
                // as text rather than raising an error.
                default:
                    return typeof(string);
            }
        }

        /// <summary>Retrieves the value of one field of the current record with out trailing spaces</summary>
        internal static string sx_GetTrimString(string fieldName)
        {
            // The import returns a pointer. PtrToStringAnsi copies up to the first zero byte, and
            // a null pointer gives a null string rather than an exception. The pointer is not
            // freed here, so the memory stays with the library.
            return Marshal.PtrToStringAnsi(ApiProxi.sx_GetTrimString(fieldName));
        }
        /// <summary>
        /// vs_Alias gets the same text through a string return, which the marshaller frees. Here
        /// the text is only copied from the pointer.
        /// </summary>
        internal static string sx_Alias(short workArea)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_Alias(workArea));
        }
        /// <summary>
        /// Same copy-without-free pattern. The result ends at the first zero byte in the library's
        /// text.
        /// </summary>
        internal static string sx_BaseDate()
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_BaseDate());
        }
        internal static string sx_BaseName()
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_BaseName());
        }
        /// <summary>
        /// A null pointer from the library yields null rather than an empty string, so callers that
        /// concatenate or compare the result should allow for null.
        /// </summary>
        internal static string sx_DBFilter()
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_DBFilter());
        }
        /// <summary>
        /// buffLen is passed through unchanged as the length of buffer. The result is the first
        /// buffLen bytes of the returned text, zero bytes included; a null pointer throws here.
        /// </summary>
        internal static string sx_Decrypt(string buffer, string password, int buffLen)
        {
            // A negative buffLen makes PtrToStringAnsi throw ArgumentException, but only after the
            // native call has already run.
            return Marshal.PtrToStringAnsi(ApiProxi.sx_Decrypt(buffer, password, buffLen), buffLen);
        }
        /// <summary>
        /// Reads up to the first zero byte, unlike sx_Encrypt and sx_Decrypt, which read a fixed
        /// length.
        /// </summary>
        internal static string sx_Descend(string keyString)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_Descend(keyString));
        }
        internal static string sx_Encrypt(string buffer, string password, int buffLen)
        {
            // Exactly buffLen bytes are copied, so zero bytes inside the encrypted output are kept
            // rather than ending the string. The native buffer is not freed here, unlike in
            // TakeServerText.
            return Marshal.PtrToStringAnsi(ApiProxi.sx_Encrypt(buffer, password, buffLen), buffLen);
        }
        /// <summary>
        /// The first length bytes of the text that vs_Encrypt or vs_Decrypt returns, zero bytes
        /// included; the text is then freed, as the marshaller frees a string return.
        /// </summary>
        internal static string TakeServerText(IntPtr text, int length)
        {
            // Reads exactly length bytes, even past a zero byte, and decodes them with the current
            // ANSI code page. A null pointer or a negative length throws before anything is freed.
            string result = Marshal.PtrToStringAnsi(text, length);
            // The memory is released with the COM task allocator, so the pointer must come from
            // memory allocated that way. After this, the pointer must not be read or passed here
            // again.
            Marshal.FreeCoTaskMem(text);
            // The string was copied before the free, so it stays valid after the native memory is
            // gone.
            return result;
        }
        /// <summary>
        /// The expression goes out as ANSI text. The evaluated result is copied from the returned
        /// pointer up to its first zero byte.
        /// </summary>
        internal static string sx_EvalString(string expression)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_EvalString(expression));
        }
        /// <summary>
        /// Field numbers are 16-bit, matching what sx_FieldNum and sx_FieldCount return.
        /// </summary>
        internal static string sx_FieldName(short fieldNum)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_FieldName(fieldNum));
        }
        internal static string sx_FieldType(string fieldName)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_FieldType(fieldName));
        }
        /// <summary>
        /// Passes the 32-bit window handle, the expression, the caption and a 16-bit flag through
        /// unchanged, then copies the returned text.
        /// </summary>
        internal static string sx_FilterDlg(int hwnd, string expr, string caption, short hasIndexList)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_FilterDlg(hwnd, expr, caption, hasIndexList));
        }
        /// <summary>
        /// Returns text copied up to the first zero byte. A value whose first byte is zero comes
        /// back as an empty string.
        /// </summary>
        internal static string sx_GetByte(string fieldName)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_GetByte(fieldName));
        }
        /// <summary>
        /// The date comes back as text in whatever form the library produces. sx_GetDateJulian
        /// gives the same field as an int.
        /// </summary>
        internal static string sx_GetDateString(string fieldName)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_GetDateString(fieldName));
        }
        /// <summary>
        /// lineWidth is passed through unchanged as a 16-bit value. The memo text is cut at its
        /// first zero byte by the copy.
        /// </summary>
        internal static string sx_GetMemo(string fieldName, short lineWidth)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_GetMemo(fieldName, lineWidth));
        }
        /// <summary>
        /// whichScope is a 16-bit selector passed unchanged. sx_SetScope sets both bounds at once,
        /// while this reads one at a time.
        /// </summary>
        internal static string sx_GetScope(short whichScope)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_GetScope(whichScope));
        }
        /// <summary>
        /// The index condition, key and key field come from the order the library currently has in
        /// focus, since none of these three takes an argument.
        /// </summary>
        internal static string sx_IndexCondition()
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_IndexCondition());
        }
        internal static string sx_IndexKey()
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_IndexKey());
        }
        internal static string sx_IndexKeyField()
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_IndexKeyField());
        }
        /// <summary>
        /// The index number is 16-bit, as are the values used by sx_SetOrder and returned by
        /// sx_IndexOrd.
        /// </summary>
        internal static string sx_IndexName(short index)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_IndexName(index));
        }
        /// <summary>
        /// Key data is copied as ANSI text up to its first zero byte, so a key holding a zero byte
        /// is cut there.
        /// </summary>
        internal static string sx_KeyData()
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_KeyData());
        }
        /// <summary>
        /// The tag number is 16-bit. The copied name can be passed to sx_OrdSetFocus or
        /// sx_TagDelete.
        /// </summary>
        internal static string sx_TagName(short index)
        {
            return Marshal.PtrToStringAnsi(ApiProxi.sx_TagName(index));
        }

        // deprecated string returning functions
        static class ApiProxi
        {
            /// <summary>
            /// An import in this class returns the library's char* as IntPtr, so the marshaller
            /// neither copies nor frees it. The wrappers above decide how to read it. The class is
            /// nested and private, so other classes reach these entries only through ApolloAPI.
            /// </summary>
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_Alias(short workArea);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_BaseDate();
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_BaseName();
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_DBFilter();
            /// <summary>
            /// iBuffLen goes to the library as given. sx_Decrypt above uses the same number to
            /// bound its copy of the result.
            /// </summary>
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_Decrypt(string cpBuffer, string cpPassword, int iBuffLen);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_Descend(string cpKeyString);
            /// <summary>
            /// Same layout as the decrypt entry: two ANSI strings and a 32-bit length, with a
            /// pointer coming back.
            /// </summary>
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_Encrypt(string cpBuffer, string cpPassword, int iBuffLen);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_EvalString(string cpExpression);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_FieldName(short uiFieldNum);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_FieldType(string cpFieldName);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_FilterDlg(int hwnd, string cpExpr, string cpCaption, short iHasIndexList);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_GetByte(string cpFieldName);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_GetDateString(string cpFieldName);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_GetMemo(string cpFieldName, short LineWidth);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_GetScope(short iWhichScope);
            /// <summary>
            /// Takes only a field name and returns a pointer, unlike vs_GetString, which fills a
            /// caller-supplied StringBuilder and takes a length.
            /// </summary>
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_GetString(string cpFieldName);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_GetSystemCharOrder();
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_GetSystemLocale();
            /// <summary>
            /// The pointer returned here is what the sx_GetTrimString wrapper copies up to its
            /// first zero byte.
            /// </summary>
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_GetTrimString(string cpFieldName);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_IndexCondition();
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_IndexKey();
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_IndexKeyField();
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_IndexName(short iIndex);
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_KeyData();
            /// <summary>
            /// The tag number is 16-bit, matching the wrapper sx_TagName that passes it through.
            /// </summary>
            [DllImport(SDELibrary, CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr sx_TagName(short iIndex);
        }
    }
}
