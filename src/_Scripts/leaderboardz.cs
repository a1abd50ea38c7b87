public static class leaderboardz {
    // set once a leaderboard answer has been read into mainScript.leaderBoard
    public static bool weGotScores = false;
}
