// A request's answer: the AMFResponse on success, the error's text on failure.
public delegate void OnResponseDelegate(object data);
