/*
 * Base component that gives subclasses shortcut properties onto objects held by the GameManager
 * singleton. GameManager.GetInstance() is called again on every property read, and nothing is
 * cached. Most accessors test the instance first and return null when it is missing. levelData,
 * currentMapZone, gameState and character instead go straight through gameManager without that
 * test.
 */
using UnityEngine;

public class JALTAVELMonoBehaviour : MonoBehaviour
{
	public JALTAVELMonoBehaviour()
	{
	}
	
	public GameManager gameManager
	{
		// Each read calls GetInstance, so callers get whatever instance currently exists.
		get { return GameManager.GetInstance(); }
	}

	public LevelData levelData
	{
		get { return gameManager.GetLevelData(); }
	}

	public MapZone currentMapZone
	{
		get { return gameManager.GetCurrentMapZone(); }
	}
    
	protected GameState gameState
	{
		get { return gameManager._gameState; }
	}

	public FollowingCamera followingCamera
	{
		get 
		{ 
			GameManager gm = GameManager.GetInstance();
			// The Unity object conversion to bool is false for null and for a destroyed object, so
			// both cases return null.
			if(gm)
				return gm._followingCamera;
			return null;
		}
	}

	#region Accessors

	public Transform mainMenuCamera
	{
		get 
		{ 
			GameManager gm = GameManager.GetInstance();
			if(gm)
				return gm._mainMenuCamera;
			return null;
		}
	}
	public Character character
	{
		get 
		{ 
			return gameManager.GetCharacter();
		}
	}
	public Profile profile
	{
		get 
		{ 
			GameManager gm = GameManager.GetInstance();
			if(gm)
				return gm.m_profile;
			
			return null;
		}
	}
	
	public GameSession gameSession
	{
		get 
		{ 
			GameManager gm = GameManager.GetInstance();
			if(gm)
				return gm.m_session;
			
			return null;
		}
	}

	public Shop shop
	{
		get
		{
			GameManager gm = GameManager.GetInstance();
			if(gm)
				return gm.GetComponent<Shop>();
			
			return null;
		}
	}
	
	public GameData gameData
	{
		get
		{	
			GameManager gm = GameManager.GetInstance();
			if(gm)
				return gm.m_gameData;
			
			return null;
		}
	}

	public ChapterData chapterData
	{
		get
		{	
			GameManager gm = GameManager.GetInstance();
			if(gm)
			{
				return gm._chapterData;
			}
			return null;
		}
	}

	public Locale locale
	{
		get
		{	
			return Locale.GetInstance();
		}
	}

	public LocaleData localeData
	{
		get
		{	
			GameManager gm = GameManager.GetInstance();
			if(gm)
				return gm.m_localeData;

			return null;
		}
	}
	#endregion

	public Transform temporaryContainer
	{
		get
		{
			GameManager gm = GameManager.GetInstance();
			if(gm)
				return gm._temporaryContainer;
			
			return null;
		}
	}
}
