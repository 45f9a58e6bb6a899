/*
 * Carries one integer, Input, in a public field any holder can reassign.
 */
using UnityEngine;

public class NewExternalTextureMessage {

	public int Input;

	public NewExternalTextureMessage(int input)
	{
		Input = input;
	}
}
