/// <summary>
/// Ad networks. AdMediation indexes its networks array with these values, so that array is
/// ordered the same way (ShowUnity uses [0], ShowChartBoost [1]).
/// </summary>
public enum AdNetworks
{
	UnityAds = 0,
	ChartBoost = 1,
	Admob = 2,
	AdColony = 3,
	InMobi = 4,
	Vungle = 5
}
