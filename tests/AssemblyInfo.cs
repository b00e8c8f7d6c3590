using Xunit;

// The app keeps its state in statics (Xamarin.Forms, the account store, the database), as one
// process on a phone does: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
