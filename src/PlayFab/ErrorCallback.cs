namespace PlayFab
{
    /// <summary>
    /// Error callback for PlayFab API requests.
    /// </summary>
    public delegate void ErrorCallback(PlayFabError error);
}
