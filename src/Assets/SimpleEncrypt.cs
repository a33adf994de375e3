/*
 * Hides a float by XOR-ing its four bytes with the four bytes of an int key. XOR undoes itself, so
 * decryptFloat with the same key restores the original value.
 */
using UnityEngine;
using System.Collections;

internal class SimpleEncrypt {
	public static int generateRandomKey () {
		// Unity's integer Range leaves out the maximum, so keys run from 1000000 to 9999998.
		return Random.Range(1000000, 9999999);
	}
	
	public static float encryptFloat (float value, int key) {
		float fl;
		byte[] b = System.BitConverter.GetBytes(value);
		System.Collections.BitArray bits = new System.Collections.BitArray(b);
		System.Collections.BitArray c = new System.Collections.BitArray(System.BitConverter.GetBytes(key));
		// Both arrays hold 32 bits, as Xor needs equal lengths.
		bits = bits.Xor(c);
		bits.CopyTo(b, 0);
		fl = System.BitConverter.ToSingle(b, 0);
		return fl;
	}
	
	public static float decryptFloat (float value, int key) {
		float fl;
		byte[] b = System.BitConverter.GetBytes(value);
		System.Collections.BitArray bits = new System.Collections.BitArray(b);
		System.Collections.BitArray c = new System.Collections.BitArray(System.BitConverter.GetBytes(key));
		bits = bits.Xor(c);
		bits.CopyTo(b, 0);
		fl = System.BitConverter.ToSingle(b, 0);
		return fl;
	}
}
