/*
 * Compares a typed code exactly, case-sensitively, against a fixed list of phrases; for every
 * match but the last, it checks whether MenuObjectSettings.fun is set to maximum.
 */
using UnityEngine;

public static class Cheats {
	public static void TryCode(string code) {
		if(code == "I WANT IT ALL I WANT IT ALL I WANT IT ALL AND I WANT IT NOW") {
			if(MenuObjectSettings.fun == FunTypes.maximum) {
			}
		}else if(code == "I AM IMMORTAL") {
			if(MenuObjectSettings.fun == FunTypes.maximum) {
			}
		}else if(code == "THE SEVEN SEAS OF RHYE") {
			if(MenuObjectSettings.fun == FunTypes.maximum) {
			}
		}else if(code == "YOU DONT FOOL ME") {
			if(MenuObjectSettings.fun == FunTypes.maximum) {
			}
		}else if(code == "IM GOING SLIGHTLY MAD") {
			if(MenuObjectSettings.fun == FunTypes.maximum) {
			}
		}else if(code == "ANOTHER ONE BITES THE DUST") {
			
		}
	}
}
