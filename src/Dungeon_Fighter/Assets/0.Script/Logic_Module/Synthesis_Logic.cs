class SynthesisLogic
{
}
