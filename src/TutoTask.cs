// The user grade at which a tutorial task is shown; written from its caller (MainUIBag): the bag-room
// tutorial (A3) walks the player through the first grade advance, so it is shown at the first grade of
// the grade table (1101, the first grade AvatarCanvasGrade lists).
public enum TutoTask
{
    T_AVATAR_VIEW = 1101,
}
