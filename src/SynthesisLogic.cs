/// <summary>
/// An empty class with no fields, methods or other members.
/// </summary>
class SynthesisLogic
{
}
