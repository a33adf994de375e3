// artifice cards are cardModel rows of a non-army type: nothing of their own to register
public class ArtificeModel
{
    public static void init()
    {
    }
}
