/*
 * Options dialog that copies stored settings into its controls when it starts and writes each
 * change straight back: volumes go to SoundManager, speed to Game, and the D-pad flag to both Data
 * and Game. The reset and donate handlers close this dialog before opening their own. Linking
 * signs in to Play Games and checks the account only when a non-empty one comes back.
 */
using BRIVETO.Sound;
using UnityEngine;
using UnityEngine.UI;

public class DialogOptions : Dialog
{
    [SerializeField] private Slider _sliSfx;
    [SerializeField] private Slider _sliBgm;
    [SerializeField] private Slider _sliSpeed;
    [SerializeField] private Toggle _tglDPad;

    protected override void OnStart()
    {
        _sliSfx.value = SoundManager.Instance.Get_SFX_Volume_Raw();
        _sliBgm.value = SoundManager.Instance.Get_BGM_Volume_Raw();
        // Speed is an enum whose integer value is the slider position; OnSpeedChanged casts back
        // the same way, e.g. slider value 2.0 becomes (Speed)2.
        _sliSpeed.value = (int) Game.Instance.GetSpeed();
        _tglDPad.isOn = Data.Instance.Get_DPad();
    }

    public void OnMusicChanged(float value)
    {
        SoundManager.Instance.Set_BGM_Volume_Raw(value);
    }

    public void OnSoundFxChanged(float value)
    {
        SoundManager.Instance.Set_SFX_Volume_Raw(value);
    }

    public void OnSpeedChanged(float value)
    {
        var speed = (Speed) ((int) value);
        Game.Instance.SetSpeed(speed);
    }

    public void OnDPadToggle(bool isOn)
    {
        // The flag is saved first, then the on-screen D-pad is switched to match it.
        Data.Instance.Set_DPad(isOn);
        if (isOn)
        {
            Game.Instance.ActiveDPad();
        }
        else
        {
            Game.Instance.DeactiveDPad();
        }
    }
    
    public void OnResetClassicClick()
    {
        CloseDialog();
        // On yes, the local Classic data is reset, the game refreshes from Data and returns to
        // main passing false, and the remote user record is updated last; on no, nothing changes.
        Dialogs.ShowConfirm("RESET", 
            "Do you want to reset Classic mode? Your " +
                                       "pyramid, chamber, points and time " +
                                       "will be lost.", 4, yes =>
                                       {
                                           if (yes)
                                           {
                                               Data.Instance.ResetClassic();
                                               Game.Instance.UpdateData();
                                               Game.Instance.QuitToMain(false);
                                               FBDatabase.Instance.UpdateUser();
                                           }
                                       });
    }

    public void OnDonateClick()
    {
        CloseDialog();
        Dialogs.ShowDonate();
    }

    public void OnDoneClick()
    {
        CloseDialog();
    }

    public void OnLinkClick()
    {
        PlayGameServices.Instance.SignIn(account =>
        {
            PlayerManager.Instance.SetAccount(account);
            // The account is stored even when empty, but the link check runs only for a non-empty
            // one, and its result is ignored.
            if (!string.IsNullOrEmpty(account))
            {
                PlayerManager.Instance.CheckLinkAccount(success => { });
            }
        });
    }
}
