using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level labels beside the board: mode, pyramid (chapter), chamber (stage) and its treasure.
/// </summary>
public class PyramidLevel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _txtMode;
    [SerializeField] private TextMeshProUGUI _txtPyramid;
    [SerializeField] private TextMeshProUGUI _txtChamber;
    [SerializeField] private Image _imgTreasure;

    public void SetLevel(int chapter, int stage)
    {
        _txtPyramid.text = "Pyramid " + chapter;
        _txtChamber.text = "Chamber " + stage;
    }

    public void SetTreasure(Sprite treasure)
    {
        _imgTreasure.sprite = treasure;
    }

    public void SetGameMode(GameMode mode)
    {
        _txtMode.text = mode == GameMode.Adventure ? "Adventure" : "Classic";
    }
}
