namespace Facebook
{
    /// <summary>
    /// A user signed in through a social account (implemented by SocialUser and FacebookUserInfo).
    /// </summary>
    public interface ISocialUser
    {
        string Email { get; }
        string Id { get; }
        string Name { get; }
        string FirstName { get; }
        string LastName { get; }
        string ImageUrl { get; }
        string AccessToken { get; }
    }
}
