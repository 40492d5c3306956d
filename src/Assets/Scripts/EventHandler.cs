// A notice with nothing to say but that it happened (AppModel's background downloads).
public delegate void EventHandler();
