using UnityEngine;

/// <summary>
/// Tournaments: one that Nextpeer starts is a race in normal mode; leaving it reports the score,
/// and the caller returns to the menu.
/// </summary>
public class NextpeerController : SingletonBehaviour<NextpeerController> {
	public bool nextpeerGame;

	private void Awake() {
		Nextpeer.DidTournamentStart = TournamentStarted;
	}

	private void TournamentStarted() {
		nextpeerGame = true;
		GameSettings.instance.selectedMode = GameSettings.GameModes.normal;
		Application.LoadLevel(2);
	}

	public void PlayerExitsTournament(uint score) {
		Nextpeer.ReportTournamentOver(score);
		nextpeerGame = false;
	}
}
