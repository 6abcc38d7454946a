/*
 * Runs a multiple-choice quiz page over a shuffled list of cards. Each round shows the front of
 * the card at index i and four answer tiles: that card's back plus three other distinct cards'
 * backs, in random order. The first tap on a tile colours it and marks the right tile. One second
 * later NextQuestion either rebuilds the layout for the next card or ends the quiz and leaves the
 * page. A study session record is started on appearing and saved on disappearing.
 */
using FFImageLoading.Forms;
using Refractored.Xam.TTS;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Flashcard.Portable
{
  public class QuizMode : ContentPage
  {
    private CardItemDatabase cardItemDatabase = new CardItemDatabase();
    private UserInfoItemDatabase userInfoItemDatabase = new UserInfoItemDatabase();
    private StudySessionItemDatabase studySessionItemDatabase = new StudySessionItemDatabase();
    private study_session currentStudySession = new study_session();
    private sf_users user = new sf_users();
    private StackLayout layout = new StackLayout();
    /// <summary>
    /// Copied from App.currentCardsetID at construction and written into the session record in
    /// OnAppearing.
    /// </summary>
    private int currentCardsetId;
    private Random random = new Random();
    /// <summary>
    /// Shuffled once in the constructor and never reordered, so index i walks through every card
    /// exactly once.
    /// </summary>
    private List<sf_card> listCards = new List<sf_card>();
    /// <summary>
    /// Holds the four cards for the current question; tile n shows displayCards[n].
    /// </summary>
    private List<sf_card> displayCards = new List<sf_card>();
    /// <summary>
    /// Index into listCards of the card whose front is currently asked.
    /// </summary>
    private int i;
    /// <summary>
    /// Counts taps on answer tiles in the current round; only the first one (value 1) is graded.
    /// </summary>
    private int tabHandle;
    private int tabCount;
    /// <summary>
    /// Untruncated front text, so the sound button reads the whole card even when the label shows a
    /// shortened version.
    /// </summary>
    private string textFullTTS;

    public QuizMode(IEnumerable<sf_card> itemCards)
    {
      this.Title = "Quiz";
      this.BackgroundColor = Color.Silver;
      this.user = this.userInfoItemDatabase.GetUserInfo();
      this.currentCardsetId = App.currentCardsetID;
      // Sorting by fresh GUIDs gives a random order of the cards.
      this.listCards = itemCards.OrderBy(a => Guid.NewGuid()).ToList();
      // displayCards must be filled before CreateLayout, which reads indices 0 to 3 of it.
      this.GetDataForDisplayCards();
      this.CreateLayout();
      this.Content = this.layout;
    }

    public async System.Threading.Tasks.Task NavigationGoBack()
    {
      if (Device.OS == TargetPlatform.WinPhone)
        await this.Navigation.PopAsync();
      else
        await this.Navigation.PopAsync();
    }

    protected override void OnAppearing()
    {
      this.currentStudySession.start_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
      this.currentStudySession.study_type = 3;
      this.currentStudySession.cardset_id = this.currentCardsetId;
      // Falls back to the device id when the stored user has no id.
      this.currentStudySession.user_id = !string.IsNullOrEmpty(this.user.user_id) ? this.user.user_id : App.DeviceID;
      base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
      this.currentStudySession.end_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
      // Each time the page disappears, one session row with start and end times is inserted.
      this.studySessionItemDatabase.InsertItem(this.currentStudySession);
      base.OnDisappearing();
      DependencyService.Get<ITextToSpeech>(DependencyFetchTarget.GlobalInstance).StopSpeak();
    }

    public void CreateLayout()
    {
      CachedImage correct = new CachedImage();
      CachedImage incorrect = new CachedImage();
      correct = this.CreateImageCorrectOrIncorrect(correct);
      // Device.OnPlatform takes its values in the order iOS, Android, WinPhone; WinPhone loads
      // from the Assets folder.
      correct.Source = ImageSource.FromFile(Device.OnPlatform<string>("save.png", "save.png", "Assets\\done.png"));
      incorrect = this.CreateImageCorrectOrIncorrect(incorrect);
      incorrect.Source = ImageSource.FromFile(Device.OnPlatform<string>("close.png", "close.png", "Assets\\close.png"));
      CachedImage soundImage = new CachedImage()
      {
        Source = ImageSource.FromFile(Device.OnPlatform<string>("sound.png", "sound.png", "Assets\\sound.png")),
        HorizontalOptions = LayoutOptions.End,
        VerticalOptions = LayoutOptions.End,
        WidthRequest = Device.OnPlatform<int>(30, 30, 50)
      };
      Label frontLabel = new Label()
      {
        TextColor = Color.Black,
        FontAttributes = FontAttributes.Bold,
        FontSize = Device.GetNamedSize(NamedSize.Large, typeof (Label)),
        XAlign = TextAlignment.Center,
        YAlign = TextAlignment.Center,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center,
        BackgroundColor = Color.Transparent
      };
      Label backLabel1 = this.CreateLabelOfBack();
      Label backLabel2 = this.CreateLabelOfBack();
      Label backLabel3 = this.CreateLabelOfBack();
      Label backLabel4 = this.CreateLabelOfBack();
      // The question tile spans the screen width and one third of its height; each answer tile is
      // half as wide, so two fit per row.
      Grid frontGrid = new Grid()
      {
        HeightRequest = App.ScreenHeight / 3.0,
        WidthRequest = App.ScreenWidth,
        BackgroundColor = Color.White
      };
      Grid backGrid1 = this.CreateGridOfBack();
      Grid backGrid2 = this.CreateGridOfBack();
      Grid backGrid3 = this.CreateGridOfBack();
      Grid backGrid4 = this.CreateGridOfBack();
      frontLabel.Text = this.RemoveBrTag(this.listCards[this.i].front);
      // This is stored before the truncation below, so the text for speech stays complete.
      this.textFullTTS = frontLabel.Text;
      frontGrid.Children.Add(frontLabel);
      // The grid has to hold the label before this call, because the call may add a look icon to
      // the same grid.
      this.CheckLengthAndTruncateAtWord(frontLabel.Text, 150, frontGrid, frontLabel);
      this.RemoveTagAndAddLabel(backLabel1, backGrid1, 0);
      this.RemoveTagAndAddLabel(backLabel2, backGrid2, 1);
      this.RemoveTagAndAddLabel(backLabel3, backGrid3, 2);
      this.RemoveTagAndAddLabel(backLabel4, backGrid4, 3);
      // The sound icon is only added when quiz sound is enabled, though its tap handler is
      // attached either way.
      if (Contants.isQuizSound)
        frontGrid.Children.Add(soundImage);
      StackLayout firstRow = new StackLayout()
      {
        Orientation = StackOrientation.Horizontal
      };
      firstRow.Children.Add(backGrid1);
      firstRow.Children.Add(backGrid2);
      StackLayout secondRow = new StackLayout()
      {
        Orientation = StackOrientation.Horizontal
      };
      secondRow.Children.Add(backGrid3);
      secondRow.Children.Add(backGrid4);
      StackLayout questionLayout = new StackLayout()
      {
        Orientation = StackOrientation.Vertical
      };
      questionLayout.Children.Add(frontGrid);
      questionLayout.Children.Add(firstRow);
      questionLayout.Children.Add(secondRow);
      this.layout.Children.Add(questionLayout);
      // Each call passes the tapped tile and the other three tiles with their displayCards
      // indices, so a wrong answer can find and mark the right tile.
      this.GesTapForGrid(backGrid1, backGrid2, backGrid3, backGrid4, 0, 1, 2, 3, correct, incorrect);
      this.GesTapForGrid(backGrid2, backGrid1, backGrid3, backGrid4, 1, 0, 2, 3, correct, incorrect);
      this.GesTapForGrid(backGrid3, backGrid1, backGrid2, backGrid4, 2, 0, 1, 3, correct, incorrect);
      this.GesTapForGrid(backGrid4, backGrid1, backGrid2, backGrid3, 3, 0, 1, 2, correct, incorrect);
      TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
      gestureRecognizer.Tapped += new EventHandler(this.soundTap_Tapped);
      soundImage.GestureRecognizers.Add(gestureRecognizer);
    }

    private void soundTap_Tapped(object sender, EventArgs e)
    {
      // Speech uses the language of the card fronts, since only front text is spoken.
      App.language = Contants.frontLanguage;
      this.Speak(this.textFullTTS);
    }

    public CachedImage CreateImageCorrectOrIncorrect(CachedImage image)
    {
      return new CachedImage()
      {
        HorizontalOptions = LayoutOptions.End,
        VerticalOptions = LayoutOptions.Start,
        WidthRequest = Device.OnPlatform<int>(50, 30, 50)
      };
    }

    public Label CreateLabelOfBack()
    {
      return new Label()
      {
        TextColor = Color.Black,
        FontSize = Device.GetNamedSize(NamedSize.Default, typeof (Label)),
        XAlign = TextAlignment.Center,
        YAlign = TextAlignment.Center,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center,
        BackgroundColor = Color.Transparent
      };
    }

    public Grid CreateGridOfBack()
    {
      return new Grid()
      {
        HeightRequest = App.ScreenHeight / 3.0,
        WidthRequest = App.ScreenWidth / 2.0,
        BackgroundColor = Color.White
      };
    }

    public string RemoveBrTag(string input)
    {
      // Each break tag becomes a newline. Runs of newlines are then shortened and non-breaking
      // spaces (U+00A0) become plain spaces. For example, "a<br><br>b" becomes "a\n\nb" and then
      // "a\nb".
      return input.Replace("<br/>", "\n").Replace("<br>", "\n").Replace("</br>", "\n").Replace("\n\n\n\n", "\n").Replace("\n\n", "\n").Replace(char.ConvertFromUtf32(160), " ");
    }

    public void CheckLengthAndTruncateAtWord(string input, int length, Grid grid, Label label)
    {
      // Texts shorter than length are left untouched. At 150 characters or more, the text is cut.
      if (input.Length < length)
        return;
      // Searches backwards from index length for a space. For a 200-character text whose last
      // space before that index is at 140, the label shows the first 140 characters plus " ...".
      // With no space after index 0, the cut falls at exactly length.
      int lastSpace = input.LastIndexOf(" ", length);
      label.Text = string.Format("{0} ...", input.Substring(0, lastSpace > 0 ? lastSpace : length).Trim());
      CachedImage lookImage = new CachedImage()
      {
        Source = ImageSource.FromFile(Device.OnPlatform<string>("look.png", "look.png", "Assets\\look.png")),
        HorizontalOptions = LayoutOptions.Start,
        VerticalOptions = LayoutOptions.End,
        WidthRequest = 50.0
      };
      grid.Children.Add(lookImage);
      TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
      // The alert shows the original untruncated input, not the shortened label text.
      gestureRecognizer.Tapped += (async (sender, e) => await this.DisplayAlert(string.Empty, input, "Ok"));
      lookImage.GestureRecognizers.Add(gestureRecognizer);
    }

    public void GetDataForDisplayCards()
    {
      // The current card is always one of the four choices.
      this.displayCards.Add(this.listCards[this.i]);
      // The loop adds a random card only when it is not already present, comparing by reference.
      // It ends once four distinct cards are collected, so listCards needs at least four entries.
      do
      {
        int index = this.random.Next(this.listCards.Count);
        if (!this.displayCards.Exists(element => element == this.listCards[index]))
          this.displayCards.Add(this.listCards[index]);
      }
      while (this.displayCards.Count < 4);
      // Shuffles again so the correct answer does not always land on tile 0.
      this.displayCards = this.displayCards.OrderBy(a => Guid.NewGuid()).ToList();
    }

    public void RemoveTagAndAddLabel(Label label, Grid grid, int index)
    {
      label.Text = this.RemoveBrTag(this.displayCards[index].back);
      grid.Children.Add(label);
      // Truncation works on the already cleaned text, so the break tags are not counted.
      this.CheckLengthAndTruncateAtWord(label.Text, 150, grid, label);
    }

    public void GesTapForGrid(Grid gridTapped, Grid firstCheckGrid, Grid secondCheckGrid, Grid thirdCheckGrid, int indexTapped, int firstIndex, int secondIndex, int thirdIndex, CachedImage correct, CachedImage incorrect)
    {
      TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
      gestureRecognizer.Tapped += (async (sender, e) =>
      {
        ++this.tabHandle;
        // Later taps in the same round skip grading but still reach NextQuestion, which ignores
        // them.
        if (this.tabHandle <= 1)
        {
          // Exactly one tile holds the current card, so exactly one of these checks can succeed.
          if (this.displayCards[indexTapped] == this.listCards[this.i])
          {
            gridTapped.BackgroundColor = Color.Green;
            // The same correct and incorrect image instances are shared by all four tiles of a
            // round; the round creates only one of each.
            gridTapped.Children.Add(correct);
          }
          else
          {
            gridTapped.BackgroundColor = Color.Red;
            gridTapped.Children.Add(incorrect);
            // On a wrong answer, the other three tiles are checked so the right one is also shown
            // in green.
            if (this.displayCards[firstIndex] == this.listCards[this.i])
            {
              firstCheckGrid.BackgroundColor = Color.Green;
              firstCheckGrid.Children.Add(correct);
            }
            if (this.displayCards[secondIndex] == this.listCards[this.i])
            {
              secondCheckGrid.BackgroundColor = Color.Green;
              secondCheckGrid.Children.Add(correct);
            }
            if (this.displayCards[thirdIndex] == this.listCards[this.i])
            {
              thirdCheckGrid.BackgroundColor = Color.Green;
              thirdCheckGrid.Children.Add(correct);
            }
          }
        }
        // The round ends after any tap, whether it was right or wrong.
        await this.NextQuestion();
      });
      gridTapped.GestureRecognizers.Add(gestureRecognizer);
    }

    public async System.Threading.Tasks.Task NextQuestion()
    {
      // During the one second delay further taps reach here, but only the first call (tabCount 1)
      // advances; that call resets both counters once it has moved on.
      ++this.tabCount;
      if (this.tabCount <= 1)
      {
        // The one-second pause keeps the coloured result on screen before the layout is replaced.
        await System.Threading.Tasks.Task.Delay(1000);
        ++this.i;
        this.displayCards.Clear();
        // The quiz ends when i passes the last index, so each shuffled card is asked once.
        if (this.i == this.listCards.Count)
        {
          // The page is not rebuilt here; after the alert is closed, the page is popped.
          this.DisplayAlertWhenDone();
        }
        else
        {
          // The old question is removed before CreateLayout adds the new one to the same layout.
          this.layout.Children.Clear();
          this.GetDataForDisplayCards();
          this.CreateLayout();
        }
        this.tabHandle = 0;
        this.tabCount = 0;
      }
    }

    /// <summary>
    /// Returns void, so callers cannot await it. The tap counters are reset before the alert is
    /// closed.
    /// </summary>
    public async void DisplayAlertWhenDone()
    {
      await this.DisplayAlert("Quiz done", "Study more and try again later!", "Ok");
      await this.NavigationGoBack();
    }

    public void Speak(string text)
    {
      // iOS calls the cross-platform TTS plugin with default locale, pitch, speed and volume.
      // Other platforms use the global ITextToSpeech service, which OnDisappearing also stops.
      if (Device.OS != TargetPlatform.iOS)
        DependencyService.Get<ITextToSpeech>(DependencyFetchTarget.GlobalInstance).Speak(text);
      else
        CrossTextToSpeech.Current.Speak(text, false, new Refractored.Xam.TTS.Abstractions.CrossLocale?(), new float?(), new float?(), new float?());
    }
  }
}
