// 대화(스토리) 씬에 넘겨주는 정보
// what is handed to the dialogue scene: the player's name shown in the lines and the story scripts to play
public static class InterDialogue
{
    public static string playerName;

    // script read from Resources/Dialogue/Text/<locale>/<textName> (null = no story);
    // textName2: the stage's second story, played instead when the first was seen and skipping is on
    public static string textName;
    public static string textName2;
}
