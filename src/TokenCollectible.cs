/*
 * Declares a Collectible subtype that adds no members, so it behaves as its base class.
 */
using UnityEngine;

public class TokenCollectible : Collectible {
}
