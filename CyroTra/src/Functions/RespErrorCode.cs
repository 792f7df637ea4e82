/*
 * Every result is one numeric code in a range: 0 for success, 1 to 15 for general, connection,
 * argument, call and cancellation results, 20 to 25 for document state and 30 to 36 for VBA
 * project results. Each alias is set equal to an earlier name, so aliases add names without adding
 * values, and RespErrorCodeHelper.GetErrorString prints the number beside the name or the server's
 * message.
 */
namespace CyroTra
{
    /// <summary>
    /// Result codes of server replies ("code" in the JSON) and of local function calls. 0 is
    /// success: the server's success code, and callers test "Code != 0". Names that mean the same
    /// result in other files are aliases.
    /// </summary>
    public enum RespErrorCode
    {
        /// <summary>
        /// All names in this group equal 0, so each passes a "Code != 0" test as success; when a
        /// value has several names, .NET does not fix which one ToString returns, so GetErrorString
        /// may print any of them.
        /// </summary>
        ErrCodeNoError = 0,
        NoError = ErrCodeNoError,
        OK = ErrCodeNoError,
        Success = ErrCodeNoError,
        RespSuccess = ErrCodeNoError,
        DEF_ERR_OK = ErrCodeNoError,
        result_ok = ErrCodeNoError,
        None = ErrCodeNoError,

        ErrCodeUnknown = 1,
        UnKnowError = ErrCodeUnknown,
        UndefinedErrorCode = ErrCodeUnknown,
        OtherErr = ErrCodeUnknown,
        Others = ErrCodeUnknown,
        ErrCodeConnectFailed = 2,
        ErrCodeInvalidAuth = 3,

        InvalidFunctionId = 4,
        RespFunctionIdInvalid = InvalidFunctionId,
        XtraFunctionIdNotExisted = InvalidFunctionId,
        MissArgs = 5,
        InvalidArgType = 6,
        ERROR_UNSURPORT_ARGS = InvalidArgType,
        BadArg = InvalidArgType,
        InvalidParameter = InvalidArgType,
        InvalidParameters = InvalidArgType,
        InvalidInput = InvalidArgType,
        RespFunctionListInvalid = 7,
        RespLocalException = 8,
        DEF_ERR_INVOKE_FUNCTION_EXCEPTION = RespLocalException,
        result_error_function_processing = RespLocalException,
        FuncCallError = RespLocalException,
        UncatchableError = RespLocalException,
        result_error_validation = 9,
        OperationCanceled = 10,
        OperationCancelled = OperationCanceled,
        CancelOperation = OperationCanceled,
        UserCanceled = OperationCanceled,
        UserOperating = 11,
        UnProcessed = 12,
        ReplaceCurrentAnswer = 13,
        ApiNotImplemented = 14,
        /// <summary>
        /// A member added below this one without "=" would get 16, the number after 15, because
        /// every later member gives its own number.
        /// </summary>
        XtraReservedError = 15,

        DocumentNotOpened = 20,
        DEF_ERR_NO_WORKBOOK_OPENED = DocumentNotOpened,
        result_no_document_opened = DocumentNotOpened,
        NeedToOpenFileType = 21,
        DocumentReadOnly = 22,
        DocReadonly = DocumentReadOnly,
        DocumentProtected = 23,
        DocProtected = DocumentProtected,
        InvalidSourceRange = 24,
        InvalidRange = InvalidSourceRange,
        IDCardValidation = 25,

        NoVbaProject = 30,
        NoVbaCode = 31,
        RespMacroCodesEmpty = NoVbaCode,
        NoThisDocumentObject = 32,
        VbaProjectLocked = 33,
        InVbaProjectLocked = VbaProjectLocked,
        VbaCompileError = 34,
        CanNotCompleteOperation = 35,
        RequireRebootApplication = 36,
        WpsVbaTrustNeedReboot = RequireRebootApplication,
    }
}
