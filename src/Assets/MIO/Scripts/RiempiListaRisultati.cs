/*
 * Drives a media screen built on two video players that take turns. It fills a scrolling list from
 * search results, saved playlists or recently played playlists. It plays the picked entry,
 * resolving its stream address on a worker thread unless a file with that id sits in the
 * persistent data folder. In playlist modes, Update preloads the next entry into the idle player
 * at a computed moment, swaps players with a slide tween at the trim end or early, and restarts
 * stalled playback. It also looks up lyrics by searching the song title, then walks the result
 * links through per-site HTML extractors until one yields text.
 */
using UnityEngine;
using System;
using UnityEngine.UI;




using System.Collections;

using System.Collections.Generic;
using Newtonsoft.Json;

using SimpleJSON;



using System.Threading;
using Assets.MIO.Scripts.Model;
using DG.Tweening;
using OneP.InfinityScrollView;
using OneP.Samples;
using System.IO;

/// <summary>
/// Singleton that owns both MediaPlayerCtrl instances and every list shown in scrollResYT; other
/// code reaches it through SingletonMono and calls setSelect, setRisultati and the playlist
/// setters.
/// </summary>
public class RiempiListaRisultati : SingletonMono<RiempiListaRisultati>
{
	/// <summary>
	/// Chooses which list getListaRisultati returns and how setSelect treats a click; ricerca holds
	/// search results, playlist a saved playlist, lastplaylist the list of recent playlists and
	/// dettagliolastplaylist the songs of one of them.
	/// </summary>
	public enum StatoPanelRicerca
	{
		ricerca,
		playlist,
		lastplaylist,
		dettagliolastplaylist
	}

	public GameObject prefsRis;
	public GameObject panelContenitore;
	gameManagerMixTube gmMixtb;
	public MenuPlaylist menuPlaylistMixTube;
	public SeekBarCtrl scriptBar;

	/// <summary>
	/// Filled by setRisultati, in YouTube search order.
	/// </summary>
	public List<ResultYt> listaRisYT = new List<ResultYt>();
	/// <summary>
	/// Set by setRisultatiDaPlaylist to the playlist's own listacanzoni object, so changes to
	/// entries reach the playlist itself.
	/// </summary>
	public List<ResultYt> listaPlaylist = new List<ResultYt>();
	/// <summary>
	/// Resized to the result count in setRisultati so DownloadThumbs can store each texture at the
	/// item's index.
	/// </summary>
	Texture2D[] thumbs;

	/// <summary>
	/// Entry playing now; its trim values drive Update's seek checks and the time labels.
	/// </summary>
	ResultYt selezionato = null;

	/// <summary>
	/// medControl sits on playerTube and medControl2 on playerTube2; they alternate as the playing
	/// and the preloading player.
	/// </summary>
	MediaPlayerCtrl medControl;
	MediaPlayerCtrl medControl2;

	public Text tempoCanzoneAttuale;
	public Text titoloCanzoneAttuale;
	Text tempoCanzone;

	/// <summary>
	/// When true the next entry enters before the current one ends, tempoEntrataPrima seconds
	/// ahead, and both play together for that long.
	/// </summary>
	public bool entraPrima = false;
	public float tempoEntrataPrima = 1;

	public StatoPanelRicerca statoAttuale = StatoPanelRicerca.ricerca;

	/// <summary>
	/// Worker that resolves a stream address into link; lanciato stays false while it runs so
	/// Update knows to poll it.
	/// </summary>
	Thread threadLink;



	/// <summary>
	/// Set by OnReady2 once the idle player has finished loading the preloaded entry;
	/// FineCanzoneInizioAltra swaps players only when it is true.
	/// </summary>
	bool readypl2 = false;

	public GameObject playerTube;
	public GameObject playerTube2;


	/// <summary>
	/// Tap count collected by aumentaDiminuisciVideo; Update reads it after a 0.2 second window to
	/// tell a single tap from a double tap.
	/// </summary>
	int premutoVideoSize = 0;
	/// <summary>
	/// Selects the tween layout in aumentaDimInterno: single taps cycle 0 and 1, a double tap sets
	/// 69.
	/// </summary>
	int piccoloVideo = 0;
	public GameObject CanvasGenerale;
	public GameObject CanvasVideoFull;
	/// <summary>
	/// True only while the playing entry is loaded and started; the trim checks and the early entry
	/// check run only when it is set.
	/// </summary>
	bool canzonePronta = false;
	bool isPlayAttuale = false;

	/// <summary>
	/// Countdown in seconds after any seek; trim checks wait until it drops below zero so a seek
	/// has time to land before the position is read again.
	/// </summary>
	float saltocontrollo = 0;



	/// <summary>
	/// Which player LoadYoutubeInTexture loads into: 0 for medControl, 1 for medControl2.
	/// </summary>
	int playerAttivo = 0;
	int controlloStop = 0;
	/// <summary>
	/// True from an early entry until stopAltroPlayer runs; it keeps the trim-end check from
	/// calling OnEnd a second time.
	/// </summary>
	bool cambio = false;
	/// <summary>
	/// Seek position in milliseconds at which the next entry is preloaded; set by settaTempoSwitch
	/// and pushed out of reach once used.
	/// </summary>
	float tempoSwitch = 99999999999999f;

	/// <summary>
	/// Count of consecutive one-second checks in which a paused-state player showed the same seek
	/// bar value as posbkCanzone.
	/// </summary>
	int controlliBloccata = 0;

	float posbkCanzone = 0;

	float premutoClick = .2f;
	int riavviiBloccata = 0;

	/// <summary>
	/// Player whose position, seek bar and callbacks count as current; scriptBar.m_srcVideo is kept
	/// pointing to it.
	/// </summary>
	MediaPlayerCtrl plAttuale = null;
	/// <summary>
	/// Entry loaded into the idle player by CaricaVideo; it becomes selezionato when the players
	/// swap.
	/// </summary>
	ResultYt selezionatoBk;

	/// <summary>
	/// False while threadLink may still be resolving; Update then loads link into a player once the
	/// thread has ended.
	/// </summary>
	private bool lanciato = true;
	float tempoControlloBloccata = 2f;

	public void setNullSelezionataCanzone()
	{
		selezionato = null;
	}

	public gameManagerMixTube getGmnx()
	{
		return gmMixtb;
	}

	/// <summary>
	/// Formats a millisecond count as minutes:seconds, padding seconds to two digits; 125500
	/// becomes 125.5 seconds, the loop takes out two minutes, leaving 5.5, so the result is "2:05".
	/// </summary>
	public static string tempodaSecondi(float millisec)
	{
		int minute = 0;
		int seconds = 0;
		millisec = (millisec / 1000);
		while (millisec >= 60)
		{
			minute++;
			millisec -= 60;
		}
		seconds = (int)millisec;
		return minute + ":" + (seconds >= 10 ? "" + seconds : ("0" + seconds));
	}

	/// <summary>
	/// Truncates milliseconds to whole seconds, so 4999 gives 4.
	/// </summary>
	public static int tempoInSecondi(float millisec)
	{
		int seconds = 0;
		millisec = (millisec / 1000);
		seconds = (int)millisec;
		return seconds;
	}

	public static int tempoRimanente(int secondiOra, int secondiFine)
	{
		return (secondiFine - secondiOra);
	}

	/// <summary>
	/// Callback for the idle player: loading the preloaded entry finished, so
	/// FineCanzoneInizioAltra can swap to it.
	/// </summary>
	void OnReady2()
	{
		readypl2 = true;
		print("PRONTO PLAyER 2");
	}

	void OnEnd2()
	{
		print("FINE PLAYER 2");
	}

	/// <summary>
	/// Only counts the tap; Update decides single or double once premutoClick runs out.
	/// </summary>
	public void aumentaDiminuisciVideo()
	{
		premutoVideoSize++;
	}

	/// <summary>
	/// Double tap: shows the full-size canvas and moves both players to the third tween layout.
	/// </summary>
	private void premutoClickDoppioVideoSize()
	{
		piccoloVideo = 69;
		CanvasVideoFull.SetActive(true);
		CanvasGenerale.SetActive(false);
		aumentaDimInterno();
	}

	/// <summary>
	/// Single tap: shows the normal canvas and moves between layouts 0 and 1, wrapping back to 0
	/// after 1.
	/// </summary>
	private void premutoClickSingoloVideoSize()
	{
		CanvasGenerale.SetActive(true);
		CanvasVideoFull.SetActive(false);
		piccoloVideo++;
		if (piccoloVideo >= 2)
		{
			piccoloVideo = 0;
		}
		aumentaDimInterno();
	}

	/// <summary>
	/// Tweens both players to the same layout over 1.5 seconds, keeping each one's x so the playing
	/// and idle players stay side by side.
	/// </summary>
	private void aumentaDimInterno()
	{
		Sequence mySequence3 = DOTween.Sequence();
		Sequence mySequence4 = DOTween.Sequence();

		switch (piccoloVideo)
		{
			case 0:
				mySequence3.Append(playerTube2.transform.DOMove(new Vector3(playerTube2.transform.position.x, 5.75f, 6), 1.5f));
				mySequence3.Join(playerTube2.transform.DORotate(new Vector3(0, 0, 0), 1.5f));

				mySequence4.Append(playerTube.transform.DOMove(new Vector3(playerTube.transform.position.x, 5.75f, 6), 1.5f));
				mySequence4.Join(playerTube.transform.DORotate(new Vector3(0, 0, 0), 1.5f));
				break;
			case 1:
				mySequence3.Append(playerTube2.transform.DOMove(new Vector3(playerTube2.transform.position.x, 9, -2f), 1.5f));
				mySequence3.Join(playerTube2.transform.DORotate(new Vector3(0, 0, 0), 1.5f));

				mySequence4.Append(playerTube.transform.DOMove(new Vector3(playerTube.transform.position.x, 9, -2f), 1.5f));
				mySequence4.Join(playerTube.transform.DORotate(new Vector3(0, 0, 0), 1.5f));
				break;
			case 69:
				mySequence3.Append(playerTube2.transform.DOMove(new Vector3(playerTube2.transform.position.x, 14.5f, -9.2f), 1.5f));
				mySequence3.Join(playerTube2.transform.DORotate(new Vector3(0, 0, -90), 1.5f));

				mySequence4.Append(playerTube.transform.DOMove(new Vector3(playerTube.transform.position.x, 14.5f, -9.2f), 1.5f));
				mySequence4.Join(playerTube.transform.DORotate(new Vector3(0, 0, -90), 1.5f));
				break;
		}
	}

	public float dimensioneImageNascosta;
	public GameObject imageNascosta;

	/// <summary>
	/// Resets to medControl as the playing player with normal callbacks, puts playerTube2 at x 15
	/// and playerTube at x 0 at once, and shows or hides both.
	/// </summary>
	public void mostraVideo(bool mostra)
	{
		print("ATTIVA");
		plAttuale = medControl;
		playerAttivo = 0;
		tempoCanzoneAttuale.text = string.Empty;
		setNormalEventMediaControl();
		playerTube2.transform.DOMove(new Vector3(15, playerTube2.transform.position.y, playerTube2.transform.position.z), 0);
		playerTube.transform.DOMove(new Vector3(0, playerTube.transform.position.y, playerTube.transform.position.z), 0);
		playerTube.SetActive(mostra);
		playerTube2.SetActive(mostra);

		plAttuale = medControl;
		scriptBar.m_srcVideo = plAttuale;
	}

	/// <summary>
	/// Load-finished callback of the playing player. An entry with no end marked (-99 or 0) gets
	/// tempoFine 1 and the full duration, saved to the playlist in playlist mode. It then starts
	/// playback, seeks to the trim start if one is set and, in playlist modes, plans the preload
	/// moment.
	/// </summary>
	private void OnReady()
	{
		Debug.Log("OnReady");
		if (selezionato.tempoFine == -99 || selezionato.tempoFine == 0)
		{
			selezionato.tempoFine = 1;
			selezionato.tempoFineS = plAttuale.GetDuration();
			if (statoAttuale == StatoPanelRicerca.playlist)
			{
				FactoryPlaylist.salvaCambiamentiCanzone(plAtt, gmMixtb);
			}
		}



		scrivi();
		canzonePronta = true;
		plAttuale.Play();
		isPlayAttuale = true;
		if (selezionato != null && selezionato.tempoInit != -99)
		{
			plAttuale.SetSeekBarValue(selezionato.tempoInit);
			saltocontrollo = 3.5f;
		}
		if (statoAttuale == StatoPanelRicerca.playlist || statoAttuale == StatoPanelRicerca.dettagliolastplaylist)
		{
			settaTempoSwitch();
		}
	}

	/// <summary>
	/// Toggles between pause and play on the current player; isPlayAttuale mirrors the last command
	/// rather than reading the player's state.
	/// </summary>
	public void stopOrPlay()
	{
		print("ENTRAAT");
		if (isPlayAttuale)
		{
			plAttuale.Pause();
		}
		else
		{
			plAttuale.Play();
		}
		isPlayAttuale = !isPlayAttuale;
	}

	/// <summary>
	/// Computes tempoSwitch in milliseconds as trim start plus a wait. Without early entry the wait
	/// is 10000; with it, tempoEntrataPrima*1000+2000. Start 30000, end 200000, no early entry:
	/// span 170000 exceeds 10000, so the switch falls at 40000. If the span is shorter than the
	/// wait, early entry uses the span itself and otherwise 4000. Negative start or end, such as
	/// -99, counts as 0 or 1.
	/// </summary>
	private void settaTempoSwitch()
	{
		float inizioCanzone = selezionato.tempoInitS;
		if (inizioCanzone < 0)
		{
			inizioCanzone = 0f;
		}

		float fineCanzone = selezionato.tempoFineS;
		if (fineCanzone < 0)
		{
			fineCanzone = 1f;
		}

		float attesaCambio = 10000f;

		if (entraPrima)
		{
			attesaCambio = tempoEntrataPrima * 1000 + 2000f;
		}

		tempoSwitch = fineCanzone - inizioCanzone;

		if (attesaCambio > tempoSwitch)
		{
			if (entraPrima)
			{
				attesaCambio = tempoSwitch;
			}
			else
			{
				attesaCambio = 4000f;
			}
		}

		tempoSwitch = (inizioCanzone + attesaCambio);
		print("TEMPOSWITCH " + tempoSwitch);
	}

	/// <summary>
	/// With early entry on, ferma is false so the outgoing player keeps playing; stopAltroPlayer
	/// stops it later.
	/// </summary>
	private void OnEnd()
	{
		Debug.Log("OnEnd " + readypl2);
		FineCanzoneInizioAltra(!entraPrima);
	}

	/// <summary>
	/// Moves a playlist on to the next entry, wrapping to index 0 at the end. If nothing is
	/// preloaded, it unloads the current player and relaunches in the same player. Otherwise it
	/// slides the players, makes the preloaded entry current and starts it.
	/// </summary>
	private void FineCanzoneInizioAltra(bool ferma)
	{
		canzonePronta = false;
		if (statoAttuale == StatoPanelRicerca.playlist || statoAttuale == StatoPanelRicerca.dettagliolastplaylist)
		{
			if (!readypl2)
			{
				plAttuale.Stop();
				plAttuale.UnLoad();
				if (threadLink != null && threadLink.IsAlive)
				{
					threadLink.Abort();
				}
				indicePl++;
				if (indicePl >= getListaRisultati().Count)
				{
					indicePl = 0;
				}

				// LanciaVideo loads into the player picked by playerAttivo, so it must name the
				// player just unloaded.
				playerAttivo = plAttuale == medControl ? 0 : 1;
				LanciaVideo(getListaRisultati()[indicePl]);
			}
			else
			{
				readypl2 = false;
				if (plAttuale == medControl)
				{
					if (ferma)
					{
						medControl.Stop();
						medControl.UnLoad();
					}

					indicePl++;
					if (indicePl >= getListaRisultati().Count)
					{
						indicePl = 0;
					}

					// medControl slides out to x -15 while medControl2 slides into view at x 0
					// over 2 seconds.
					var mySequence3 = DOTween.Sequence();
					mySequence3.Append(playerTube.transform.DOMoveX(-15, 2f));

					var mySequence4 = DOTween.Sequence();
					mySequence4.Append(playerTube2.transform.DOMoveX(0, 2f));

					selezionato = selezionatoBk;
					plAttuale = medControl2;
					scriptBar.m_srcVideo = plAttuale;
					canzonePronta = true;
					medControl2.Play();
					isPlayAttuale = true;
					if (selezionato != null && selezionato.tempoInit != -99)
					{
						plAttuale.SetSeekBarValue(selezionato.tempoInit);
						saltocontrollo = 3.5f;
					}


					// Swaps callbacks so the now-playing player reports to OnReady and OnEnd and
					// the idle one to OnReady2 and OnEnd2; without this the next preload would be
					// handled as the current song.
					medControl2.OnReady = OnReady;
					medControl2.OnEnd = OnEnd;
					print("SETTO SU MEDCONTROL ONREADy2");
					medControl.OnReady = OnReady2;
					medControl.OnEnd = OnEnd2;
					settaTempoSwitch();
					scrivi();
                }
                else if (plAttuale == medControl2)
                {
					if (ferma)
					{
						medControl2.Stop();
						medControl2.UnLoad();
					}

					indicePl++;
					if (indicePl >= getListaRisultati().Count)
					{
						indicePl = 0;
					}

					var mySequence3 = DOTween.Sequence();
					// Reverse slide: medControl2 goes back to x 15 and medControl returns to x 0.
					mySequence3.Append(playerTube2.transform.DOMoveX(15, 2f));

					var mySequence4 = DOTween.Sequence();
					mySequence4.Append(playerTube.transform.DOMoveX(0, 2f));

					selezionato = selezionatoBk;
					plAttuale = medControl;
					scriptBar.m_srcVideo = plAttuale;
					canzonePronta = true;
					medControl.Play();
					isPlayAttuale = true;
					if (selezionato != null && selezionato.tempoInit != -99)
					{
						plAttuale.SetSeekBarValue(selezionato.tempoInit);
						saltocontrollo = 3.5f;
					}


					setNormalEventMediaControl();
					settaTempoSwitch();
					scrivi();
				}
			}
		}
	}

	/// <summary>
	/// Run through Invoke after an early entry, once both players have overlapped for
	/// tempoEntrataPrima seconds. It stops whichever player is not current, unless that one already
	/// reports STOPPED, and unloads it only when no address lookup is pending.
	/// </summary>
	private void stopAltroPlayer()
    {
		print("CONTROLLO STOP " + lanciato);

		if (plAttuale == medControl)
        {
			if (medControl2.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED)
            {
				return;
            }
        }
		else
        {
			if (medControl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED)
			{
				return;
			}
		}
		

		if (plAttuale == medControl)
        {
			medControl2.Stop();
			if (lanciato)
            {
				medControl2.UnLoad();
			}
        }
		else
        { 
			medControl.Stop();
			if (lanciato)
			{
				medControl.UnLoad();
			}
		}
		cambio = false;
		controlloStop++;
	}
	/// <summary>
	/// Per-frame driver in fixed order: tap window, stall watchdog, trim enforcement, early entry
	/// and preload in playlist modes, the time label, then polling of the address thread.
	/// </summary>
	void Update()
	{
		saltocontrollo -= Time.deltaTime;
		if (premutoVideoSize > 0)
		{
			premutoClick -= Time.deltaTime;
			if (premutoClick < 0)
			{
				if (premutoVideoSize == 1)
				{
					premutoClickSingoloVideoSize();
				}
				else
				{
					premutoClickDoppioVideoSize();
				}

				premutoClick = .2f;
				premutoVideoSize = 0;
			}
		}

		if (statoAttuale == StatoPanelRicerca.playlist || statoAttuale == StatoPanelRicerca.dettagliolastplaylist)
		{
			// Uses unscaled time so the watchdog keeps running when the time scale changes.
			tempoControlloBloccata -= Time.unscaledDeltaTime;
			// Checked about once a second while playback should be running but the player is not
			// PLAYING; an unchanged seek bar value counts one more stalled check.
			if (isPlayAttuale && plAttuale != null && plAttuale.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING && tempoControlloBloccata < 0)
			{
				if (posbkCanzone == plAttuale.GetSeekBarValue())
				{
					controlliBloccata++;
				}
				else
				{
					controlliBloccata = 0;
				}

				// More than three stalled checks in a row: the current entry is unloaded and
				// launched again, and the next check waits 8 seconds to give the reload time.
				if (controlliBloccata > 3)
				{
					print("DEVO RIFARE ");
					canzonePronta = false;
					print("RIFACCIO");
					riavviiBloccata++;
					if (riavviiBloccata > 4)
                    {
						print("cambiocanzone");
						indicePl++;
						if (indicePl >= getListaRisultati().Count)
						{
							indicePl = 0;
						}
					}
					plAttuale.Stop();
					plAttuale.UnLoad();
					if (threadLink != null && threadLink.IsAlive)
					{
						threadLink.Abort();
					}
					
					gmMixtb.mostraVideoDaRicerca();
					LanciaVideo(getListaRisultati()[indicePl]);
					tempoControlloBloccata = 8;
					controlliBloccata = 0;
					riavviiBloccata = 0;
					return;
				}
				posbkCanzone = plAttuale.GetSeekBarValue();

				tempoControlloBloccata = 1;
			}
			else
			{
				if (tempoControlloBloccata < 0)
				{
					controlliBloccata = 0;
					riavviiBloccata = 0;
				}
			}
		}

		// Keeps playback inside the entry's trim: before the start it seeks forward, past the end
		// it moves the playlist on or, in search mode, loops back to the start or to 0.
		if (selezionato != null)
		{
			if (saltocontrollo < 0)
			{
				if (selezionato.tempoInit != -99 || selezionato.tempoFine != -99)
				{
					if (canzonePronta)
					{
						if (selezionato.tempoInit != -99 && plAttuale.GetSeekBarValue() < selezionato.tempoInit)
						{
							plAttuale.SetSeekBarValue(selezionato.tempoInit);
							saltocontrollo = 3.5f;
							print("RICAMBIO INIT TEMPO " + plAttuale.GetSeekBarValue() + " " + selezionato.tempoInit + " " + controlliBloccata);
						}
						if (selezionato.tempoFine != -99 && plAttuale.GetSeekBarValue() > selezionato.tempoFine)
						{
							print("CAMBIO " + selezionato.tempoInit);
							saltocontrollo = 3.5f;
							if (statoAttuale == StatoPanelRicerca.playlist || statoAttuale == StatoPanelRicerca.dettagliolastplaylist)
							{
								if (!cambio)
								{
									OnEnd();
								}
							}
							else
							{
								if (selezionato.tempoInit != -99)
								{
									plAttuale.SetSeekBarValue(selezionato.tempoInit);
								}
								else
								{
									plAttuale.SetSeekBarValue(0);
								}
							}
						}
					}
				}
			}
		}



		if (statoAttuale == StatoPanelRicerca.playlist || statoAttuale == StatoPanelRicerca.dettagliolastplaylist)
		{
			if (plAttuale == null)
			{
				return;
			}

			// Early entry fires when the whole seconds left reach tempoEntrataPrima: with an end
			// of 185 seconds, a position of 182 and tempoEntrataPrima 3, 3 is left and the change
			// starts.
			if (selezionato != null && entraPrima && canzonePronta)
			{
				int secondiOra = tempoInSecondi(plAttuale.GetSeekPosition());
				int secondiFine = (selezionato.tempoFineS != -99 ? tempoInSecondi(selezionato.tempoFineS) : tempoInSecondi(plAttuale.GetDuration()));
				int rimanente = tempoRimanente(secondiOra, secondiFine);
				if (rimanente <= tempoEntrataPrima)
				{
					controlloStop = 0;
					cambio = true;
					print("CAMBIO PRIMA");
                    OnEnd();
					Invoke("stopAltroPlayer", tempoEntrataPrima);
					
				}
			}
			// Crossing tempoSwitch preloads the following entry, wrapping to index 0, into the
			// player that is not playing; tempoSwitch is moved out of reach so this happens once
			// per song.
			if (plAttuale.GetSeekPosition() > tempoSwitch)
			{
				print("SWITCH CANZONE CON ALTRA ");
				tempoSwitch = 100000000f;
				if (playerAttivo == 0)
				{
					playerAttivo = 1;
				}
				else
				{
					playerAttivo = 0;
				}
				int indiceProssima = indicePl + 1;
				if (indiceProssima >= getListaRisultati().Count)
				{
					indiceProssima = 0;
				}
				CaricaVideo(getListaRisultati()[indiceProssima]);
			}
		}

		if (plAttuale != null && selezionato != null)
		{
			tempoCanzoneAttuale.text = tempodaSecondi(plAttuale.GetSeekPosition()) + "/" + (selezionato.tempoFineS != -99 ? tempodaSecondi(selezionato.tempoFineS) : tempodaSecondi(plAttuale.GetDuration()));
		}



		// Once the worker has ended, the resolved link is loaded into the player picked by
		// playerAttivo.
		if (lanciato)
		{
			return;
		}
		if (!threadLink.IsAlive)
		{
			lanciato = true;
			LoadYoutubeInTexture();
		}
	}

	/// <summary>
	/// Stops and unloads both players and clears the current player, unlike stopVideo which only
	/// touches the current one.
	/// </summary>
	public void stopVideoTUTTIVIDEO()
    {
		canzonePronta = false;
		medControl.Stop();
		medControl.UnLoad();
		medControl2.Stop();
		medControl2.UnLoad();
		plAttuale = null;
		isPlayAttuale = false;
	}

	public void stopVideo()
	{
		canzonePronta = false;
		if (plAttuale != null)
		{
			plAttuale.Stop();
			plAttuale.UnLoad();
		}
	}

	public string youtubeVideoIdOrUrl;
	string link;
	public PlaylistYt plAtt = null;

	public OneP.InfinityScrollView.InfinityScrollView scrollResYT;

	/// <summary>
	/// Plays an entry as the current one. A file named by the id in the persistent data folder is
	/// loaded at once; otherwise any running lookup is aborted and a new worker resolves the
	/// address, which Update loads when it ends.
	/// </summary>
	public void LanciaVideo(ResultYt id)
	{
		selezionato = id;
		youtubeVideoIdOrUrl = id.id;
		if (File.Exists(Application.persistentDataPath + "\\" + youtubeVideoIdOrUrl))
		{
			print("CARICO VIDEO DA MEMORIA");
			link = "file://" + Application.persistentDataPath + "\\" + youtubeVideoIdOrUrl;
			LoadYoutubeInTexture();

		}
		else
		{
			if (threadLink != null && threadLink.IsAlive)
			{
				threadLink.Abort();
			}
			lanciato = false;
			threadLink = new Thread(cercaLink);
			threadLink.Start();
		}
	}

	/// <summary>
	/// Same loading as LanciaVideo but for the preload: the entry goes into selezionatoBk and a
	/// running lookup is not aborted.
	/// </summary>
	public void CaricaVideo(ResultYt id)
	{
		selezionatoBk = id;
		youtubeVideoIdOrUrl = id.id;
		if (File.Exists(Application.persistentDataPath + "\\" + youtubeVideoIdOrUrl))
		{
			print("CARICO VIDEO DA MEMORIA");
			link = "file://" + Application.persistentDataPath + "\\" + youtubeVideoIdOrUrl;
			LoadYoutubeInTexture();

		}
		else
		{
			lanciato = false;
			threadLink = new Thread(cercaLink);
			threadLink.Start();
		}
	}

	/// <summary>
	/// Loads link into the player chosen by playerAttivo, stopping it first; callers must set link
	/// and playerAttivo beforehand.
	/// </summary>
	public bool LoadYoutubeInTexture()
	{
		print("ZIO BU " + playerAttivo);
		if (playerAttivo == 0)
		{
			medControl.Stop();
			medControl.Load(link);
		}
		else
		{
			medControl2.Stop();
			medControl2.Load(link);
		}
		return true;
	}

	/// <summary>
	/// Runs on threadLink; the stream address is asked for at 360 and written to the shared link
	/// field, which is read only after the thread ends.
	/// </summary>
	public void cercaLink()
	{
		print("PARTO");
		link = YoutubeVideo.Instance.RequestVideo(youtubeVideoIdOrUrl, 360);
		print(link);
	}

	public void cancellaRisultati()
	{
		listaRisYT.Clear();
	}

	/// <summary>
	/// Writes the title into the second child of the item's UI object.
	/// </summary>
	private void setDati(ResultYt yt)
	{
		yt.risultato.transform.GetChild(1).GetComponent<Text>().text = yt.titolo;
	}
	int indicePl;
	bool partitoPlayList = false;

	/// <summary>
	/// Toggles the trim start: a set start is cleared to -99, otherwise both the seek bar value and
	/// the millisecond position are stored. A press is ignored when a set end already lies before
	/// the current point.
	/// </summary>
	public void setTempoInit()
	{
		if (selezionato.tempoFine != -99 && selezionato.tempoFine < plAttuale.GetSeekBarValue())
		{
			return;
		}
		if (selezionato.tempoInit != -99)
		{
			selezionato.tempoInit = -99;
			selezionato.tempoInitS = -99;
		}
		else
		{
			selezionato.tempoInit = plAttuale.GetSeekBarValue();
			selezionato.tempoInitS = plAttuale.GetSeekPosition();
		}
		scrivi();
		if (partitoPlayList)
		{
			FactoryPlaylist.salvaCambiamentiCanzone(plAtt,gmMixtb);
		}

	}

	/// <summary>
	/// Toggles the trim end between the full length (tempoFine 1 with the whole duration) and the
	/// current point. A new end must follow the start: with start 30000 and position 35000 the gap
	/// is 5000, under 8500, so the press is ignored.
	/// </summary>
	public void setTempoFine()
	{
		
		if (selezionato.tempoInit != -99 && selezionato.tempoInit > plAttuale.GetSeekBarValue())
		{
			return;
		}
		float tempoInizio = (selezionato.tempoInitS != -99 ? selezionato.tempoInitS : 0);
		float tempoFinale = plAttuale.GetSeekPosition() - tempoInizio;
		if (tempoFinale< 8500f && selezionato.tempoFine == 1)
        {
			return;
        }
		if (selezionato.tempoFine != 1)
		{
			selezionato.tempoFine = 1;
			selezionato.tempoFineS = plAttuale.GetDuration();
		}
		else
		{
			selezionato.tempoFine = plAttuale.GetSeekBarValue();
			selezionato.tempoFineS = plAttuale.GetSeekPosition();
		}
		scrivi();
		if (partitoPlayList)
		{
			FactoryPlaylist.salvaCambiamentiCanzone(plAtt, gmMixtb);
		}
	}

	/// <summary>
	/// Shows the title and the trim range, using 0:00 for an unset start and the player's duration
	/// for an unset end.
	/// </summary>
	private void scrivi()
	{
		titoloCanzoneAttuale.text = selezionato.titolo;
		gmMixtb.killMovimento(true);
		tempoCanzone.text = "Time start:  " + (selezionato.tempoInitS != -99 ? tempodaSecondi(selezionato.tempoInitS) : "0:00") + "\nTime finish:  " + (selezionato.tempoFineS != -99 ? tempodaSecondi(selezionato.tempoFineS) : tempodaSecondi(plAttuale.GetDuration()));
	}

	/// <summary>
	/// The lastplaylist state also falls to listaPlaylist here, because that state shows playlists
	/// rather than songs.
	/// </summary>
	public List<ResultYt> getListaRisultati()
	{
		print("CHIAMATA LISTA RIS " + statoAttuale);
		if (statoAttuale == StatoPanelRicerca.ricerca)
		{
			return listaRisYT;
		}
		else if (statoAttuale == StatoPanelRicerca.dettagliolastplaylist)
		{
			return listaSelezionataLast;
		}
		else
		{
			return listaPlaylist;
		}
	}

	public void scaricaCanzoniLista(int index)
	{

	}

	/// <summary>
	/// Switches to a saved playlist and shares its song list, without copying, before handing the
	/// display over to the game manager.
	/// </summary>
	public void setRisultatiDaPlaylist(int index)
	{
		print("SETTO RISuLTATI DA PLAYLIST ");
		statoAttuale = StatoPanelRicerca.playlist;
		plAtt = FactoryPlaylist.getPlaylist()[index];
		listaPlaylist = plAtt.listacanzoni;
		print("size "+listaPlaylist.Count);
		gmMixtb.setListaRisultatiPlaylist();
	}

	public void caricaLista()
	{
		scrollResYT.Reset(listaPlaylist.Count);
		scrollResYT.gameObject.SetActive(true);
	}

	public void setRisultatiLast()
	{
		statoAttuale = StatoPanelRicerca.lastplaylist;
		scrollResYT.Reset(FactoryPlaylist.getPlaylistLast().Count);
		scrollResYT.gameObject.SetActive(true);
	}

	/// <summary>
	/// Parses a YouTube search response, reading id.videoId, snippet.title and the high thumbnail
	/// url of each item, then resizes the scroll view to the new count.
	/// </summary>
	public void setRisultati(JSONNode youtubeReturn)
	{
		statoAttuale = StatoPanelRicerca.ricerca;
		cancellaRisultati();
		thumbs = new Texture2D[youtubeReturn.Count];
		for (int i = 0; i < youtubeReturn.Count; i++)
		{
			ResultYt tub = new ResultYt();
			tub.id = (string)youtubeReturn[i]["id"]["videoId"];
			tub.titolo = (string)youtubeReturn[i]["snippet"]["title"];
			tub.tumb = (string)youtubeReturn[i]["snippet"]["thumbnails"]["high"]["url"];
			print("ID " + tub.id + " " + tub.titolo + " " + tub.tumb);
			listaRisYT.Add(tub);
		}
		gmMixtb.chiudiDialogInfoIstantaneo();
		scrollResYT.Reset(listaRisYT.Count);
		scrollResYT.gameObject.SetActive(true);
	}

	/// <summary>
	/// Click handler for the list. In search or playlist mode it plays the clicked entry, and
	/// playlist mode also takes the playlist's early entry settings. In the recent-playlists state
	/// the click opens that playlist's songs; in its detail state it plays the clicked song.
	/// </summary>
	public void setSelect(int index)
	{
		print("OK VADO " + statoAttuale + " " + index);
		switch (statoAttuale)
		{
			case StatoPanelRicerca.ricerca:
			case StatoPanelRicerca.playlist:
				gmMixtb.setTastoBack();
				if (statoAttuale == StatoPanelRicerca.playlist)
				{
					partitoPlayList = true;
					indicePl = index;
					entraPrima = plAtt.intro;
					tempoEntrataPrima = plAtt.tempoIntro;
				}
				else
				{
					partitoPlayList = false;
				}
				selezionato = getListaRisultati()[index];
				gmMixtb.mostraVideoDaRicerca();
				LanciaVideo(selezionato);


				break;
			case StatoPanelRicerca.lastplaylist:
				statoAttuale = StatoPanelRicerca.dettagliolastplaylist;
				// Copies the recent playlist's entries into listaSelezionataLast; the list is new
				// but the entries are shared.
				listaSelezionataLast.Clear();
				plAtt = FactoryPlaylist.getPlaylistLast()[index];
				listaSelezionataLast.AddRange(FactoryPlaylist.getPlaylistLast()[index].listacanzoni);
				scrollResYT.Reset(listaSelezionataLast.Count);
				gmMixtb.setTastoBack();
				break;
			case StatoPanelRicerca.dettagliolastplaylist:
				selezionato = listaSelezionataLast[index];
				indicePl = index;
				entraPrima = plAtt.intro;
				tempoEntrataPrima = plAtt.tempoIntro;
				gmMixtb.mostraVideoDaRicerca();
				LanciaVideo(selezionato);
				break;
		}

	}

	public List<ResultYt> listaSelezionataLast = new List<ResultYt>();

	ResultYt addSong = null;
	/// <summary>
	/// Remembers a search result and opens the playlist picker in add mode.
	/// </summary>
	public void addSongBySearch(int index)
	{
		addSong = getListaRisultati()[index];
		gmMixtb.addSong = true;
		gmMixtb.mostraListaPlaylistadd(true);

	}

	/// <summary>
	/// In add mode the picked playlist receives either the remembered search result or the playing
	/// entry, as directBySearch says; otherwise the click opens that playlist.
	/// </summary>
	public void clickOnItemPlaylist(int index)
	{
		if (gmMixtb.addSong)
		{
			print("AGGIUNTA " + gmMixtb.directBySearch);
            if (gmMixtb.directBySearch)
            {
				FactoryPlaylist.addCanzonePlaylist(FactoryPlaylist.getPlaylist()[index], addSong, gmMixtb);
			}
            else
            {
				FactoryPlaylist.addCanzonePlaylist(FactoryPlaylist.getPlaylist()[index], selezionato, gmMixtb);
			}
			

			gmMixtb.settaInfo("ADDED SONG", 2.5f);
			gmMixtb.chiudiListaPlaylist();
		}
		else
		{
			setRisultatiDaPlaylist(index);
		}
	}

	/// <summary>
	/// Fetches a thumbnail and turns it into a sprite at 100 pixels per unit with a centre pivot.
	/// img is checked again after the wait because the list item may have been destroyed meanwhile.
	/// The 100x100 texture takes the image's own size once loaded.
	/// </summary>
	public IEnumerator DownloadThumbs(string url, int idx, Image img)
	{
		if (img != null)
		{
			WWW www = new WWW(url);
			yield return www;
			thumbs[idx] = new Texture2D(100, 100);
			www.LoadImageIntoTexture(thumbs[idx]);
			if (img != null)
			{
				img.sprite = Sprite.Create(thumbs[idx], new Rect(0.0f, 0.0f, thumbs[idx].width, thumbs[idx].height), new Vector2(0.5f, 0.5f), 100f);
			}
		}
	}

	/// <summary>
	/// Caches both players and the time label, then wires the default callbacks so medControl is
	/// the one whose loading starts playback.
	/// </summary>
	void Start()
	{
		dimensioneImageNascosta = Screen.height - imageNascosta.transform.position.y;
		gmMixtb = FindObjectOfType<gameManagerMixTube>();
		medControl = playerTube.GetComponent<MediaPlayerCtrl>();
		medControl2 = playerTube2.GetComponent<MediaPlayerCtrl>();
		tempoCanzone = gmMixtb.panelVideoTube.transform.GetChild(0).GetComponent<Text>();
		setNormalEventMediaControl();
	}

	/// <summary>
	/// Default wiring: medControl acts as current and medControl2 as preload.
	/// </summary>
	private void setNormalEventMediaControl()
	{
		medControl.OnReady = OnReady;
		medControl.OnEnd = OnEnd;

		medControl2.OnReady = OnReady2;
		medControl2.OnEnd = OnEnd2;
	}

	/// <summary>
	/// Header sent with every search and lyrics page request.
	/// </summary>
	string USERAGENT = "UnityPlayer/4.3.0f4 (http://unity3d.com)";
	/// <summary>
	/// Candidate lyrics links not yet tried; each extractor falls back to it when its page has no
	/// lyrics marker.
	/// </summary>
	List<string> listaTestiBk = new List<string>();
	public void cercaTesto()
	{
		StartCoroutine(cercaDaTitoloTestoCanzone());

	}

	/// <summary>
	/// Each cercaTitolo coroutine fetches one page, cuts the text between site-specific markers,
	/// strips tags and entities and shows it. A marker found at index 0 counts as missing, and a
	/// missing start marker moves on to the next remaining candidate.
	/// </summary>
	private IEnumerator cercaTitoloMTV(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("<blockquote>") > 0)
		{
			doc = doc.Substring(doc.IndexOf("<blockquote>"));
			doc = doc.Substring(0, doc.LastIndexOf("</blockquote>"));
			doc= togliCaratteriNonDigeribili(doc);
			doc = togliParentesi(doc, "<div", "</div>");
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if(listaTestiBk.Count > 0)
            {
				trovaTestoDalista(listaTestiBk);
			}
		}
	}


	private IEnumerator cercaTitoloAngoloTesti(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("class=\"testo\"") > 0)
		{
			doc = doc.Substring(doc.IndexOf("class=\"testo\""));
			doc = doc.Substring(doc.IndexOf(">")+1);
			doc = doc.Substring(0, doc.IndexOf("<!-- testo -->")-8);
			doc  = togliCaratteriNonDigeribili(doc);
			doc = togliParentesi(doc, "<div", "</div>");
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	private IEnumerator cercaTitoloGolyr(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("id=\"lyrics\"") > 0)
		{
			doc = doc.Substring(doc.IndexOf("id=\"lyrics\""));
			doc = doc.Substring(doc.IndexOf(">") + 1);
			doc = doc.Substring(0, doc.IndexOf("</div>"));
			doc = togliCaratteriNonDigeribili(doc);
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	private IEnumerator cercaTitoloLyricsFreak(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("<!-- SONG LYRICS -->") > 0)
		{
			doc = doc.Substring(doc.IndexOf("<!-- SONG LYRICS -->") + "<!-- SONG LYRICS -->".Length);
			doc = doc.Substring(doc.IndexOf(">") + 1);
			doc = doc.Substring(0, doc.IndexOf("<!-- /SONG LYRICS -->"));
			doc = togliCaratteriNonDigeribili(doc);
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}


	private IEnumerator cercaTitoloSongText(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("id=\"lyrics\"") > 0)
		{
			doc = doc.Substring(doc.IndexOf("id=\"lyrics\""));
			doc = doc.Substring(doc.IndexOf(">") + 1);
			doc = doc.Substring(0, doc.IndexOf("<div class"));
			doc = doc.Substring(0, doc.LastIndexOf("</div"));
			doc = togliCaratteriNonDigeribili(doc);
			doc = togliParentesi(doc, "<div", "</div>");
			print("TROVATO " + doc);

			// Under 40 characters counts as no lyrics, so the next candidate is tried while any
			// remain.
			if (doc.Length < 40 && listaTestiBk.Count > 0)
			{
				//provo gli altri
				trovaTestoDalista(listaTestiBk);

			}
			else
			{
				gmMixtb.mostraDialogTesti(doc);
			}
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	private IEnumerator cercaTitoloRokol(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("class='pull-right mod-lyrics'") > 0)
		{
			doc = doc.Substring(doc.IndexOf("class='pull-right mod-lyrics'"));
			doc = doc.Substring(doc.IndexOf(">") + 1);
			doc = doc.Substring(doc.IndexOf(">") + 1);
			doc = doc.Substring(0, doc.IndexOf("<p class=\"credits\""));
			doc = togliCaratteriNonDigeribili(doc);
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	private IEnumerator cercaTitoloLyricsBox(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("<DIV id=lyrics>") > 0)
		{
			doc = doc.Substring(doc.IndexOf("<DIV id=lyrics>"));
			doc = doc.Substring(doc.IndexOf(">") + 1);
			doc = doc.Substring(0, doc.IndexOf("</DIV>"));
			doc = togliCaratteriNonDigeribili(doc);
			doc = togliParentesi(doc, "<div", "</div>");
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	private IEnumerator cercaTitoloMusicaLietra(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("<div id=\"ctx\"") > 0)
		{
			doc = doc.Substring(doc.IndexOf("<div id=\"ctx\""));
			doc = doc.Substring(doc.IndexOf("</h2>") + 1);
			doc = doc.Substring(doc.IndexOf(">") + 1);
			doc = doc.Substring(0, doc.IndexOf("<div class"));
			doc = doc.Substring(0, doc.LastIndexOf("</div"));
			doc = doc.Replace("</div>", string.Empty);
			doc = togliCaratteriNonDigeribili(doc);
			doc = togliParentesi(doc, "<script", "</script>");
			doc = togliParentesi(doc, "<ins", "</ins>");
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}


	private IEnumerator cercaTitoloMusicMatch(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("</div><p class=\"mxm-lyrics__content") > 0)
		{
			doc = doc.Substring(doc.IndexOf("</div><p class=\"mxm-lyrics__content"));

			doc = doc.Substring(doc.IndexOf(">") + 1);

			doc = doc.Substring(0, doc.IndexOf("</p></div></span>")); ;

			doc = togliCaratteriHtml(doc);
			doc = togliCaratteriNonDigeribili(doc);
			doc = togliParentesi(doc, "<div", "</div>");
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	private IEnumerator cercaTitoloMusicMatchIta(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("<p class=\"mxm-lyrics__content") > 0)
		{
			doc = doc.Substring(doc.IndexOf("<p class=\"mxm-lyrics__content"));

			doc = doc.Substring(doc.IndexOf(">") + 1);

			if (doc.IndexOf("</p></div></span>") < 0)
			{
				doc = doc.Substring(0, doc.IndexOf("<!-- react-empty:"));
			}
			else
			{
				doc = doc.Substring(0, doc.IndexOf("</p></div></span>"));
			}
			print(doc);

			doc = togliCaratteriHtml(doc);
			doc = togliCaratteriNonDigeribili(doc);
			doc = togliParentesi(doc, "<div", "</div>");
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	private IEnumerator cercaTitoloPensieriEparole(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("<div class=\"songtext\">") > 0)
		{
			doc = doc.Substring(doc.IndexOf("<div class=\"songtext\">"));

			doc = doc.Substring(doc.IndexOf(">") + 1);

			doc = doc.Substring(0, doc.IndexOf("</div></div></div>"));
			doc = togliCaratteriNonDigeribili(doc);
			doc = togliParentesi(doc, "<div", "</div>");
			doc = togliParentesi(doc, "<script", "</script>");
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	/// <summary>
	/// Removes script blocks first, then every remaining tag; "a&lt;b&gt;c&lt;/b&gt;d" becomes
	/// "acd". Each loop stops once no '&lt;' is followed by a '&gt;'.
	/// </summary>
	private string togliCaratteriHtml(string doc)
	{
		while (doc.IndexOf("<script") >= 0 && doc.IndexOf("</script>") > doc.IndexOf("<script"))
		{
			string nuovaStringa = doc.Substring(0, doc.IndexOf("<script"));
			doc = doc.Substring(doc.IndexOf("</script>") + "</script>".Length);
			doc = nuovaStringa + doc;
		}
		while (doc.IndexOf("<") >= 0 && doc.IndexOf(">") > doc.IndexOf("<"))
		{
			string nuovaStringa = doc.Substring(0, doc.IndexOf("<"));
			doc = doc.Substring(doc.IndexOf(">") + 1);
			doc = nuovaStringa + doc;
		}
		return doc;
	}

	private IEnumerator cercaTitoloLyricTranslate(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("<div class=\"ltf\"") > 0)
		{
			doc = doc.Substring(doc.IndexOf("<div class=\"ltf\""));

			doc = doc.Substring(doc.IndexOf(">") + 1);

			doc = doc.Substring(0, doc.IndexOf("\"ext-buttons song-social-buttons\""));
			print("DOC PRIMA " + doc);

			doc = togliCaratteriHtml(doc);
			print("POI DOC " + doc);
			doc = togliCaratteriNonDigeribili(doc);
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}


	private IEnumerator cercaTitoloRaggetonIsLimit(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("code-block code-block-7") > 0)
		{
			doc = doc.Substring(doc.IndexOf("code-block code-block-7"));

			doc = doc.Substring(doc.IndexOf(">") + 1);

			doc = doc.Substring(0, doc.IndexOf("<h3 class=\"related_post_title"));
			print("DOC PRIMA " + doc);

			doc = togliCaratteriHtml(doc);
			print("POI DOC " + doc);
			doc = togliCaratteriNonDigeribili(doc);
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	private IEnumerator cercaTitoloElGenero(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("src=\"http://elgenero.com/tabber.js\">") > 0)
		{
			doc = doc.Substring(doc.IndexOf("src=\"http://elgenero.com/tabber.js\">"));

			doc = doc.Substring(doc.IndexOf(">") + 1);

			doc = doc.Substring(0, doc.IndexOf("<div class=\"post"));
			print("DOC PRIMA " + doc);

			doc = togliCaratteriHtml(doc);
			print("POI DOC " + doc);
			doc = togliCaratteriNonDigeribili(doc);
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	private IEnumerator cercaTitoloGenius(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		if (doc.IndexOf("class=\"lyrics\">") > 0)
		{
			doc = doc.Substring(doc.IndexOf("class=\"lyrics\">"));
			doc = doc.Substring(doc.IndexOf("<!--sse-->"));
			doc = doc.Substring(doc.IndexOf(">") + 1);

			doc = doc.Substring(0, doc.IndexOf("<!--/sse-->"));
			print("DOC PRIMA " + doc);

			doc = togliCaratteriHtml(doc);
			print("POI DOC " + doc);
			doc = togliCaratteriNonDigeribili(doc);
			print("TROVATO " + doc);
			gmMixtb.mostraDialogTesti(doc);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	private IEnumerator cercaTitoloMetroLyrics(string url)
	{
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		string doc = www.text;
		// Joins up to three lyric sections, each cut at its own end comment and joined with a
		// space.
		if (doc.IndexOf("<!-- First Section -->") > 0)
		{
			doc = doc.Substring(doc.IndexOf("<!-- First Section -->"));
			doc = doc.Substring(doc.IndexOf(">") + 1);

			string levo = doc.Substring(0, doc.IndexOf("<!--WIDGET"));
			if (doc.IndexOf("<!-- Second Section -->") >= 0)
			{
				doc = doc.Substring(doc.IndexOf("<!-- Second Section -->"));
				doc = doc.Substring(doc.IndexOf(">") + 1);
				levo += " " + doc.Substring(0, doc.IndexOf("<!--WIDGET"));
			}
			if (doc.IndexOf("<!-- Third Section -->") >= 0)
			{
				doc = doc.Substring(doc.IndexOf("<!-- Third Section -->"));
				doc = doc.Substring(doc.IndexOf(">") + 1);
				levo += " " + doc.Substring(0, doc.IndexOf("<!--BOTTOM"));
			}


			levo = togliCaratteriNonDigeribili(levo);
			levo = togliParentesi(levo, "<div", "</div>");
			levo = levo.Replace("<p class='verse'>", string.Empty);
			levo = togliParentesi(levo, "<script", "</script>");
			print("TROVATO " + levo);
			gmMixtb.mostraDialogTesti(levo);
		}
		else
		{
			if (listaTestiBk.Count > 0)
			{
				trovaTestoDalista(listaTestiBk);
			}
		}
	}

	/// <summary>
	/// Removes common inline tags, turns &lt;br&gt; into a space, replaces a few entities and
	/// trims.
	/// </summary>
	private static string togliCaratteriNonDigeribili(string doc)
	{
		doc = doc.Replace("<blockquote>", string.Empty);
		doc = doc.Replace("</blockquote>", string.Empty);
		doc = doc.Replace("<p>", string.Empty);
		doc = doc.Replace("</p>", string.Empty);
		doc = doc.Replace("<br />", string.Empty);
		doc = doc.Replace("</br>", string.Empty);
		doc = doc.Replace("<br/>", string.Empty);
		doc = doc.Replace("</strong>", string.Empty);
		doc = doc.Replace("<strong>", string.Empty);
		doc = doc.Replace("<br>", " ");
		doc = doc.Replace("</p>", string.Empty);
		doc = doc.Replace("</h2>", string.Empty);
		doc = doc.Replace("<h2>", string.Empty);
		doc = doc.Replace("&#039;", "'");
		doc = doc.Replace("&quot;", " ");
		doc = doc.Replace("&nbsp;", string.Empty);
		doc = doc.Replace("&#8230;", string.Empty);
		doc = doc.Replace("(adsbygoogle = window.adsbygoogle || []).push({});", string.Empty);
		doc = doc.Trim();
		return doc;
	}

	/// <summary>
	/// Builds a query from the lowercased title: bracketed and parenthesised parts are removed,
	/// &amp; becomes a space and " lyrics" is added. "song (live) [hd]" gives "song   lyrics".
	/// Every result link is collected into listaTesti, trimmed before "&amp;amp;sa". No link at all
	/// moves on to the Bing search.
	/// </summary>
	private IEnumerator cercaDaTitoloTestoCanzone()
	{
		listaTestiBk.Clear();
		gmMixtb.settaInfo("SEARCH LYRICS", 3f);
		string titoloCerca = selezionato.titolo.ToLowerInvariant();
		titoloCerca = togliParentesi(titoloCerca, "[", "]");

		titoloCerca = togliParentesi(titoloCerca, "(", ")");

		titoloCerca = titoloCerca.Replace("&"," ");

		titoloCerca += " lyrics";


		string url = "https://www.google.it/search?q=" +Uri.EscapeDataString(titoloCerca) + "&aqs=chrome..69i57j69i61l3j0l2.1955j0j7&sourceid=chrome&ie=UTF-8";
		print("URL " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		List<string> listaTesti = new List<string>();


		string doc = www.text;
		while (doc.IndexOf("a href=\"/url?q=") > 0)
		{
			doc =doc.Substring(doc.IndexOf("a href=\"/url?q=")+ "a href=\"/url?q=".Length);
			string appoggio =doc.Substring(0, doc.IndexOf("\""));
			if (appoggio.IndexOf("&amp;sa") > 0)
			{
				appoggio = appoggio.Substring(0, appoggio.IndexOf("&amp;sa"));
			}
			listaTesti.Add(appoggio);
			print("OK TROVATO " + appoggio);
		}

		if (listaTesti.Count ==0)
        {
			StartCoroutine(cercaDaTitoloTestoCanzoneBing());
		}
		else
		{
			listaTestiBk.AddRange(listaTesti);
			trovaTestoDalista(listaTesti);
		}
	}

	/// <summary>
	/// Bing fallback: takes the first href of each result block inside b_results; with none, it
	/// reports no result.
	/// </summary>
	private IEnumerator cercaDaTitoloTestoCanzoneBing()
	{
		string titoloCerca = selezionato.titolo.ToLowerInvariant();
		titoloCerca = togliParentesi(titoloCerca, "[", "]");

		titoloCerca = togliParentesi(titoloCerca, "(", ")");

		titoloCerca += " lyrics";


		string url = "https://www.bing.com/search?q=" + Uri.EscapeDataString(titoloCerca) + "&qs=n&form=QBRE&sp=-1&sc=1-19";
		print("URL BING " + url);
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers.Add("User-Agent", USERAGENT);

		WWW www = new WWW(url, null, headers);

		yield return www;

		List<string> listaTesti = new List<string>();


		string doc = www.text;
		if (doc.IndexOf("id=\"b_results\"") > 0)
		{
			doc = doc.Substring(doc.IndexOf("id=\"b_results\""));
            while (doc.IndexOf("<li class=\"b_algo\"") > 0)
            {
				doc = doc.Substring(doc.IndexOf("<li class=\"b_algo\"") + "<li class=\"b_algo\"".Length);
				doc = doc.Substring(doc.IndexOf("a href=\"") + "a href=\"".Length);
				string appoggio = doc.Substring(0, doc.IndexOf("\""));
				if (appoggio.IndexOf("&amp;sa") > 0)
				{
					appoggio = appoggio.Substring(0, appoggio.IndexOf("&amp;sa"));
				}
				listaTesti.Add(appoggio);
				print("OK TROVATO " + appoggio);
			}
        }
		if (listaTesti.Count == 0)
		{
			gmMixtb.settaInfo("NO RESULT", 2f);
		}
		else
        {
			listaTestiBk.AddRange(listaTesti);
			trovaTestoDalista(listaTesti);
		}
	}

	/// <summary>
	/// Walks the candidates in order and starts the extractor for the first one whose address
	/// matches a supported site, dropping it from listaTestiBk so a retry moves on. The break right
	/// after Remove is needed because listaTesti may be listaTestiBk itself, and going on with the
	/// foreach after changing it would throw.
	/// </summary>
	private void trovaTestoDalista(List<string> listaTesti)
	{
		bool trovato = false;
		string bkStr = string.Empty;
		foreach (string appoggio in listaTesti)
		{
			bkStr = appoggio;
			if (appoggio.IndexOf("http://testicanzoni.mtv.it/testi") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloMTV(appoggio));
				break;
			}

			if ((appoggio.IndexOf("http://www.angolotesti.it/") >= 0) && (appoggio.IndexOf("/testi") > 0))
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloAngoloTesti(appoggio));
				break;
			}

			if (appoggio.IndexOf("https://www.golyr.de") >= 0 && appoggio.IndexOf("/songtext") > 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloGolyr(appoggio));
				break;
			}

			if (appoggio.IndexOf("http://www.lyricsfreak.com")  >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloLyricsFreak(appoggio));

				break;
			}

			if (appoggio.IndexOf("http://www.songtexte.com/songtext") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloSongText(appoggio));

				break;
			}
			if (appoggio.IndexOf("https://musicayletras.co/") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloMusicaLietra(appoggio));

				break;
			}

			if (appoggio.IndexOf("http://www.rockol.it/testi/") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloRokol(appoggio));

				break;
			}

			if (appoggio.IndexOf("https://www.lyricsbox.com/") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloLyricsBox(appoggio));

				break;
			}

			if (appoggio.IndexOf("https://www.musixmatch.com/lyrics") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloMusicMatch(appoggio));

				break;
			}

			if (appoggio.IndexOf("https://www.musixmatch.com/it/testo") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloMusicMatchIta(appoggio));

				break;
			}

			if (appoggio.IndexOf("https://www.pensieriparole.it/testi") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloPensieriEparole(appoggio));

				break;
			}

			if (appoggio.IndexOf("http://www.metrolyrics.com/") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloMetroLyrics(appoggio));

				break;
			}
			if (appoggio.IndexOf("http://elgenero.com/") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloElGenero(appoggio));

				break;
			}
			if (appoggio.IndexOf("http://reggaetonsinlimite.com/") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloRaggetonIsLimit(appoggio));

				break;
			}
			if (appoggio.IndexOf("https://genius.com/") >= 0)
			{
				trovato = true;
				listaTestiBk.Remove(appoggio);
				StartCoroutine(cercaTitoloGenius(appoggio));

				break;
			}
		}

		if (!trovato)
		{
			gmMixtb.settaInfo("NO RESULT", 2f);
		}

	}

	/// <summary>
	/// Cuts from the first p1 through the first p2 again and again while p1 comes first; "a(b)c(d)"
	/// with "(" and ")" gives "ac". A p2 at index 0 ends the loop.
	/// </summary>
	private static string togliParentesi(string titolo, string p1, string p2)
	{
		//Rimuovi cose in mezzo parentesi
		while (titolo.IndexOf(p1) >= 0 && titolo.IndexOf(p2) > 0 && titolo.IndexOf(p1) < titolo.IndexOf(p2))
		{
			string appoggio = titolo.Substring(0, titolo.IndexOf(p1));

			if (titolo.IndexOf(p2) + 1 < titolo.Length)
			{
				appoggio += titolo.Substring(titolo.IndexOf(p2) + p2.Length);
			}

			titolo = appoggio;
		}

		return titolo;
	}
}
