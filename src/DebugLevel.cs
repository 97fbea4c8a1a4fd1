/*
 * Inspector buttons for testing. Set Classic writes the chosen chapter and stage into Data and
 * pushes the user through FBDatabase. Set Adventure only records a score in memory.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class DebugLevel : MonoBehaviour {
    [SerializeField]
	private int clsChapter = 1;
	[SerializeField]
    private int clsStage = 1;
	[SerializeField]
    private int advChapter = 1;
	[SerializeField]
    private int advStage = 1;

    [Button("Set Classic")]
    private void SetCls() {
        Data.Instance.Classic_Chapter = clsChapter;
		Data.Instance.Classic_Stage = clsStage;

        FBDatabase.Instance.UpdateUser();
    }

    [Button("Set Adventure")]
    private void SetAdv() {
        Data.Instance.SetAdventure_Score(advChapter, advStage);
	}
}
