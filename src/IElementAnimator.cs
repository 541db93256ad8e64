public interface IElementAnimator
{
}
