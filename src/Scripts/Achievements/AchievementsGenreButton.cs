/*
 * Shows a genre's name in the genre's colour and plays a click sound whenever the button is
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Button))]
public class AchievementsGenreButton : ListItem<Achievements.Genre> {
  public TextMeshProUGUI genreName;

  void Start() {

    GetComponent<Button>().onClick.AddListener(() => {
      PlaySound("Sound/Common/ClickSound");
    });
  }

  protected override void OnDataSet(Achievements.Genre genre) {
    genreName.SetText(genre.name);

    // The genre colour is stored as a string and parsed into a Color here.
    genreName.color = genre.color.ParseColor();
  }
}
