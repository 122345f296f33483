/// <summary>
/// Text and good-ending flag of one dialogue ending, stored under its EndId.
/// </summary>
public class EndInfo {
    public string Word;
    public bool GoodEnd;
}
