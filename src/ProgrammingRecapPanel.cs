/*
 * Shows the end-of-level recap for a programming page. Display stores the star rating on the
 * selected chapter and on the panel fetched from PanelManager, then adds that panel. OnEnable
 * picks the header text depending on whether a training level is active, and runs the base
 * completion bookkeeping. It then reveals one star per rating point with a staggered delay, and
 * shortly after calls CalculateStarAchievements to tally chapter ratings into charm values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Panel which tells the player "Good Job!" and gives them a star rating
/// </summary>
public class ProgrammingRecapPanel : RecapPanel
{
	#region Static Methods
	public static void Display( int starRating = 3 )   
	{
		ChapterManager.Instance.SelectedChapter.SetStarRating( starRating );

		GameObject recapPanelGo = PanelManager.Instance.GetPanel( "ProgrammingRecapPanel" );
		ProgrammingRecapPanel recapPanel = recapPanelGo.GetComponent<ProgrammingRecapPanel>();
		// Must be stored before AddPanel so the value is already in place when OnEnable reads it
		// to decide how many stars to show.
		recapPanel.m_starRating = starRating;

		PanelManager.Instance.AddPanel( recapPanel.gameObject );
	}
	#endregion

	#region Serialized Vars
	[SerializeField] private List<GameObject> 		m_stars;
	[SerializeField] private Text 					m_goodJobHeader;
	#endregion

	#region Private Vars
	private int									m_starRating;
	#endregion

	#region Public Methods
	protected override void OnEnable()
	{
        // A TutorialLevel of 0 or more means a puppy training level was chosen, which uses a fixed
        // header; anything below 0 is a normal story page.
        bool puppyTraining = ProgrammingPanel.TutorialLevel >= 0;
        if (!puppyTraining)
        {
            m_goodJobHeader.text = ChapterManager.Instance.SelectedPage.GoodJobMessage;

            // Chapter indices 0 to 4 register an unlock alert for the training level numbered one
            // higher, so finishing chapter index 2 registers the level3 alert.
            if (ChapterManager.Instance.SelectedChapterIndex < 5)
            {
                AlertManager.Instance.RegisterAlert("puppyTrainingLevelUnlocked.level" + (ChapterManager.Instance.SelectedChapterIndex + 1));
            }
        }
        else
        {
            m_goodJobHeader.text = Strings.Get("CHAPTER_ONE_PAGE_TWO_GOOD_JOB");
        }

		base.OnEnable();

		// The delay is raised before it is used, so star 0 enters at 0.6 s, star 1 at 0.9 s and
		// star 2 at 1.2 s; stars at or beyond the rating stay hidden.
		float delay = 0.3f;
		for ( int i = 0, count = m_stars.Count; i < count; ++i )    
		{
			m_stars[i].SetActive( i < m_starRating );
			delay += 0.3f;

			if ( i < m_starRating )   
			{
				HiddenObjectRecapStar star = m_stars[i].GetComponent<HiddenObjectRecapStar>();
				star.Enter( delay );
			}
		}

        GoogleAnalyticsV4.instance.LogScreen("Puppy Programming Recap Screen");

		// wait for chapter manager to process the recap screen, then do calculation for star achievements
		Invoke( "CalculateStarAchievements", 0.15f );
	}
	#endregion

	#region Private Methods

	/// <summary>
	/// Counts, over every chapter, those rated at least three and those rated at least two; a
	/// three-star chapter counts toward both. STAR_CODER and SUPER_STAR_CODER both receive the
	/// two-star count.
	/// </summary>
	private void CalculateStarAchievements()
	{
		int megaStarCoderCounter = 0;
		int starCoderCounter = 0;

		for ( int i = 0, count = ChapterManager.Instance.GetNumChapters(); i < count; ++i )   
		{
			Chapter chapter = ChapterManager.Instance.GetChapterAtIndex( i );

			int numPages = chapter.NumPages;
			{
				if ( chapter.StarRating >= 3 )   
				{
					megaStarCoderCounter++;
				}

				if ( chapter.StarRating >= 2 )   
				{
					starCoderCounter++;
				}
			}
		}

		CharmManager.Instance.SetCharmValue( "MEGA_STAR_CODER", (float)megaStarCoderCounter );
		CharmManager.Instance.SetCharmValue( "STAR_CODER", (float)starCoderCounter );
		CharmManager.Instance.SetCharmValue( "SUPER_STAR_CODER", (float)starCoderCounter );
	}
	#endregion
}
