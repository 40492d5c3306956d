using UnityEngine;

// "Story", loaded from the map's story button: Story with its picture (StoryImg), its text and its buttons.
public static class StoryScene
{
	public static void Build()
	{
		GameObject ui = Make.Root("UI Root (2D)");
		Story story = Make.Child<Story>(ui, "Story");
		story.storyImage = Make.Child<StoryImg>(story.gameObject, "image");
		story.storyImage.ui_texture = Make.Child<UITexture>(story.storyImage.gameObject, "picture");
		story.close_btn_go = Make.Sender(story.gameObject, "close").gameObject;
		story.arrow_left_btn_go = Make.Sender(story.gameObject, "left").gameObject;
		story.arrow_right_btn_go = Make.Sender(story.gameObject, "right").gameObject;
		story.label_1_go = Make.Label(story.gameObject, "text").gameObject;
		story.waiting_go = StartScene.Waiting(story.gameObject).gameObject;
		Make.Wake(ui);
	}
}
