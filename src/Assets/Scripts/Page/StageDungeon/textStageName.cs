/// <summary>
/// Declares an empty class with no fields or methods; it holds no state.
/// </summary>
class textStageName {
}
