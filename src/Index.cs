// The letter slots of LocalizationDictionary: 1..26 are A..Z, and each name is the suffix
// of the Dictionary<letter> resource.
public enum Index
{
	A = 1, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
}
