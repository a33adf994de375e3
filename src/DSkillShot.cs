/*
 * Declares an internal class that holds no fields or methods.
 */
using UnityEngine;

internal class DSkillShot
{
}
