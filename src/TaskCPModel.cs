/// <summary>
/// Plain data holder pairing a level id with an array of task numbers.
/// </summary>
public class TaskCPModel
{
    public string levelId;
    public int[] tasks;
}
