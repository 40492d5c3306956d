// Called when a friend's UserVO has its picture.
public delegate void EventHandlerFriend(UserVO user);
