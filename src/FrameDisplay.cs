/*
 * Shows one award in a frame (icon, description and four star slots) and wires its button to pass
 * that award to the AwardManager on the parent object; set award before calling UpdateInfo.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FrameDisplay : MonoBehaviour
{
    public Image[] stars;
    public Sprite[] starPreset;
    public Image iconImage;
    public Award award;
    public Button chooseButton;
    public Text description;
    AwardManager awardManager;
    void Start()
    {
        awardManager=transform.parent.GetComponent<AwardManager>();
    }
    void OnEnable()
    {
    }
    public void UpdateInfo(){
        UpdateUI();
        // Clearing first stops repeated UpdateInfo calls from stacking handlers for older awards.
        chooseButton.onClick.RemoveAllListeners();
        chooseButton.onClick.AddListener(()=>{
            awardManager.ChosenAward(award);
        });
    }
    void UpdateUI(){
        iconImage.sprite=award.icon;
        description.text=award.description;
        int star=award.star;
        if(award.name=="potion"){
        // The power is truncated to int before multiplying, so multiplier 1.5 with 2 gates gives
        // (int)2.25*10 = 20 heal, which means 1 star.
        int heal= (int) Mathf.Pow(GameManager.healthMultiplier,GameManager.Instance.gateCleared)*10;
        description.text= "<color=cyan>生命+"+heal.ToString()+"</color>";
            if(heal<50)
              star=1;
            else if(heal<200)
              star=2;
            else if(heal<500){
              star=3;
            }
            else
              star=4;
        }
        
        // Slot i is lit when star > i, so 3 stars lights slots 0 to 2.
        for(int i=0;i<4;i++){
            if(star>i)
               stars[i].sprite=starPreset[1];
            else
               stars[i].sprite=starPreset[0];
            
        }
        
    }
    public bool canUpgrade=true;
}
