/*
 * Maps a card grade to its max_level, registered under "gradeModel".
 */
using System.Collections.Generic;

public class GradeModel : Bean
{
    public int grade;
    public int max_level;

    public static void init()
    {
        setBeanFieldData("gradeModel", typeof(GradeModel),
            new List<string>() { "grade", "max_level"});
    }
}
