/// <summary>
/// Adds nothing to AdNetwork, so Show does nothing and IsReady returns false.
/// </summary>
public class AdColonyNetwork : AdNetwork
{
}
