// The statistic a victory screen column shows (VictoryColumnElement.stat). No value of it is
// used anywhere.
public enum Stats
{
}
