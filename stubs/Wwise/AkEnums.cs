// Stand-in for the Wwise Unity integration's result, monitoring and callback enums (no Wwise assembly can be had here).
using System;

public enum AKRESULT
{
    AK_NotImplemented = 0, AK_Success = 1, AK_Fail = 2, AK_IDNotFound = 15, AK_InvalidParameter = 31, AK_BankReadError = 52
}

[Flags]
public enum AkMonitorErrorLevel
{
    ErrorLevel_Message = 1, ErrorLevel_Error = 2, ErrorLevel_All = ErrorLevel_Message | ErrorLevel_Error
}

public enum AkMonitorErrorCode
{
    ErrorCode_NoError = 0, ErrorCode_FileNotFound, ErrorCode_BankLoadFailed, ErrorCode_EventIDNotFound, ErrorCode_GameObjectNotRegistered
}

[Flags]
public enum AkCallbackType : uint
{
    AK_EndOfEvent = 0x1, AK_Duration = 0x8
}
