/*
 * Fixed string keys, all but two sharing one prefix, for stored values such as data, account,
 * mute, shake, language and control settings; renaming a key's text loses access to anything saved
 * under the old text.
 */
using UnityEngine;

public class LocalKey
{
    public static readonly string DATA_KEY = "wreckitkaiju_data_key";
    public static readonly string ACCOUNT = "wreckitkaiju_account";
    public static readonly string MUTED = "wreckitkaiju_muted";
    public static readonly string DISABLE_SHAKE = "wreckitkaiju_shake";
    public static readonly string LANGUAGE = "wreckitkaiju_language";
    public static readonly string CONTROL_KEY = "wreckitkaiju_control";

    public static readonly string VERSION_1_0_8 = "VERSION_1_0_8";

    //审核上传SDK数据校验Key定义
    public static readonly string AuthorKey = "AuthorKey";
}
