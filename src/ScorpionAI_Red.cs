/// <summary>
/// Ends each step by killing the explorer on a shared cell; always returns true.
/// </summary>
public class ScorpionAI_Red : MummyAI_Red {
	protected override bool OnFinishStep() {
		if (_explorer.Row == _character.Row && _explorer.Col == _character.Col) {
			BRIVETO.Sound.SoundManager.SFX_Play(_pummelSFX);
			_character.Fight();
			_explorer.Die();
		}
		return true;
	}
}
