/// <summary>
/// Level config and editor type handed to the telteNia scene.
/// </summary>
public class telteNiaRequireModel
{
    public string level;
    public GameModel levelConfig;
    public EditorRequireModel.EditorForWho editorMode;
}
