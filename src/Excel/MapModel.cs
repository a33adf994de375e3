/*
 * Map node definition registered under "mapModel": id, section, index, type, name and description
 * texts, and an x/y position.
 */
using UnityEngine;
using System.Collections.Generic;

class MapModel : Bean
{
    public int id;
    public int section_id;
    public int idx;
    public int type;
    public string name;
    public string desc;
    public int x;
    public int y;
    public static void init()
    {
        setBeanFieldData("mapModel", typeof(MapModel),
            new List<string>() { "id", "section_id", "idx", "type", "name", "desc", "x", "y"});
    }

}
