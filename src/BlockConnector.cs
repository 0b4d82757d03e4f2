// Attach to one or more corners of a Block to indiciate where they can be attached to
using UnityEngine;
using System.Text;

public class BlockConnector : MonoBehaviour
{
	[HideInInspector]
	public int m_supportMask = 1;		// 1-31, supports ABCD...

	public bool CanConnectTo(BlockConnector other)
	{
		// This is true only when other has every bit this one requires. For example, 0b011 fits
		// 0b111 but not 0b001.
		return (other.m_supportMask & m_supportMask) == m_supportMask;
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < 31; ++i) {
			int mask = 1 << i;
			if ((m_supportMask & mask) != 0) {
				sb.Append((char)('A' + i));
			}
		}
		return "mask: " + sb.ToString();
	}
}
