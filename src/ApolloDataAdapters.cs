namespace Apollo {
    /// <summary>
    /// Handler signatures for the row-updated and row-updating events.
    /// </summary>
    public delegate void ApolloRowUpdatedEventHandler  (object sender, ApolloRowUpdatedEventArgs   e);
    public delegate void ApolloRowUpdatingEventHandler (object sender, ApolloRowUpdatingEventArgs  e);
}
