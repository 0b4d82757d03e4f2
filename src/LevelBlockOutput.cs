/*
 * An empty BlockConnector subtype that differs from its base only by type.
 */
using UnityEngine;

public class LevelBlockOutput : BlockConnector
{
}
