// Firebase Analytics stand-in: one empty type for Player's using line; nothing in src/ calls it.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics { }
}
