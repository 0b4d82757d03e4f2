/*
 * Relays game state changes to this object's components. While enabled, it listens to the
 * gameManager's state-change event, and for each handler whose newState matches, it broadcasts the
 * named method to this object and its children.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStateListener : JALTAVELMonoBehaviour
{
	[System.Serializable]
	public class EventHandler
	{
		public GameState newState;
		public string methodName;
		public bool useParam;
		public string param;
	}
	
	public List<EventHandler> m_eventHandlers = new List<EventHandler>();

	public void OnEnable()
	{
		gameManager.onGameStateChanged += OnGameStateChanged;
	}
	
	public void OnDisable()
	{
		gameManager.onGameStateChanged -= OnGameStateChanged;	
	}
	
	public void OnGameStateChanged(GameState oldState, GameState newState)
	{
		Debug.Log("new game state: " + newState);
		
		foreach(EventHandler eh in m_eventHandlers)
		{
			// Every matching handler fires, in list order. DontRequireReceiver makes a method with
			// no receiver a silent no-op.
			if(eh.newState == newState)
			{
				Debug.Log("found handler with " + eh.methodName);
				// Found the event
				
				if(eh.useParam)
					BroadcastMessage(eh.methodName, eh.param, SendMessageOptions.DontRequireReceiver);
				else
					BroadcastMessage(eh.methodName, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
