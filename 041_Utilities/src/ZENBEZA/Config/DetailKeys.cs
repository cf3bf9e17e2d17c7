namespace ZENBEZA.Config
{
    /// <summary>
    /// Keys of the details stored with an event-log entry; each carries the 7-character namespace
    /// prefix, which is stripped when details are written.
    /// </summary>
    public static class DetailKeys
    {
        public const string NsPrefix = "detail:";

        public const string BlkCnt = NsPrefix + "BlkCnt";
        public const string BlkDbgMsg = NsPrefix + "BlkDbgMsg";
        public const string BlkReason = NsPrefix + "BlkReason";
        public const string BlkStat = NsPrefix + "BlkStat";
        public const string CSAddr = NsPrefix + "CSAddr";
        public const string CommPthAddr = NsPrefix + "CommPthAddr";
        public const string CorId = NsPrefix + "CorId";
        public const string DBGMsg = NsPrefix + "DBGMsg";
        public const string DBGPnl = NsPrefix + "DBGPnl";
        public const string DBGType = NsPrefix + "DBGType";
        public const string DlrLog = NsPrefix + "DlrLog";
        public const string DlrLogChgSts = NsPrefix + "DlrLogChgSts";
        public const string DlrLogEvnTyp = NsPrefix + "DlrLogEvnTyp";
        public const string DlrLogPwrSts = NsPrefix + "DlrLogPwrSts";
        public const string EUDCLiftAddr = NsPrefix + "EUDCLiftAddr";
        public const string EvnKey = NsPrefix + "EvnKey";
        public const string EvtNamKeyVal = NsPrefix + "EvtNamKeyVal";
        public const string EvtTim = NsPrefix + "EvtTim";
        public const string EvtTxtVal = NsPrefix + "EvtTxtVal";
        public const string FltSrc = NsPrefix + "FltSrc";
        public const string FuseType = NsPrefix + "FuseType";
        public const string InitVecNum = NsPrefix + "InitVecNum";
        public const string KeyPadAddr = NsPrefix + "KeyPadAddr";
        public const string KeyReqEvtId = NsPrefix + "KeyReqEvtId";
        public const string KeyReqEvtObj = NsPrefix + "KeyReqEvtObj";
        public const string KeyReqEvtSrc = NsPrefix + "KeyReqEvtSrc";
        public const string LogUsrMsg = NsPrefix + "LogUsrMsg";
        public const string LowPriorityQueueFull = NsPrefix + "LowPriorityQueueFull";
        public const string MacCode = NsPrefix + "MacCode";
        public const string PicIDx = NsPrefix + "PicIDx";
        public const string PicSrc = NsPrefix + "PicSrc";
        public const string PicSub = NsPrefix + "PicSub";
        public const string PinDbgMsg = NsPrefix + "PinDbgMsg";
        public const string PinFailCnt = NsPrefix + "PinFailCnt";
        public const string PinFailLim = NsPrefix + "PinFailLim";
        public const string PinFailMax = NsPrefix + "PinFailMax";
        public const string PnlReqSeqNum = NsPrefix + "PnlReqSeqNum";
        public const string PrevBlkReason = NsPrefix + "PrevBlkReason";
        public const string ReqDatTime = NsPrefix + "ReqDatTime";
        public const string RgnAddr = NsPrefix + "RgnAddr";
        public const string SDIMacCode = NsPrefix + "SDIMacCode";
        public const string SesBlkNum = NsPrefix + "SesBlkNum";
        public const string SirenType = NsPrefix + "SirenType";
        public const string SrvrQueueFull = NsPrefix + "SrvrQueueFull";
        public const string TamperType = NsPrefix + "TamperType";
        public const string UntBlkMin = NsPrefix + "UntBlkMin";
    }
}
