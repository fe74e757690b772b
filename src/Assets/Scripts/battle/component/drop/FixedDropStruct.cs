/// <summary>
/// Builds one fixed drop from an underscore-separated string: distance, then id, with state false.
/// Null, empty or single-part input yields null.
/// </summary>
public class FixedDropStruct
{
    public int id;
    public int distance;
    public bool state;

    public static FixedDropStruct ParseFromString(string strInfo)
    {
        if ((strInfo == null) || (strInfo.Length <= 0)) {
            return null;
        }

        FixedDropStruct info = null;
        string[] infos = strInfo.Split('_');
        if (infos.Length >= 2) {
            info = new FixedDropStruct();
            // Example: "120_5" gives distance 120, id 5.
            info.distance = int.Parse(infos[0]);
            info.id = int.Parse(infos[1]);
            info.state = false;
        }

        return info;
    }
}
