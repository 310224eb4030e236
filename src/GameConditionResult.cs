/*
 * Serializable record pairing a condition parameter string, initially empty, with its boolean
 * outcome.
 */
using System;

[Serializable]
public class GameConditionResult {
	public string param;
	public bool result;
	public GameConditionResult(){
		param = "";
	}
}
