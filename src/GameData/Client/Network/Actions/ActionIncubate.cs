/// <summary>
/// Holds only an empty constructor and handles no request.
/// </summary>
public class ActionIncubate {
    
    public ActionIncubate() {

    }
}
