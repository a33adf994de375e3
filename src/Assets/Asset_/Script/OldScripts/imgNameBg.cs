/// <summary>
/// Empty internal class that declares no fields or methods.
/// </summary>
internal class imgNameBg
{
}
