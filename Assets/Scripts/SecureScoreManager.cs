using UnityEngine;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Stores the total in PlayerPrefs alongside a SHA-256 of the score plus a key, to detect outside
/// edits.
/// </summary>
public static class SecureScoreManager
{
    private const string SecretKey = "YOUR_SECRET_KEY";
    private const string ScoreKey = "PlayerTotalScore";
    private const string HashKey = "ScoreValidationHash";

    // Phương thức cộng điểm chính thức
    public static void AddScore(int amount)
    {
        int currentScore = GetScore();
        // Not checked for overflow: a large sum wraps to a negative score, which is then hashed as
        // valid.
        int newScore = currentScore + amount;
        SetScore(newScore); // Phương thức SetScore đã tự động tạo HashKey mới cho newScore
    }

    // Ghi đè dữ liệu
    public static void SetScore(int score)
    {
        string hash = GenerateHash(score.ToString());

        PlayerPrefs.SetInt(ScoreKey, score);
        PlayerPrefs.SetString(HashKey, hash);
        // Save is forced at once so the score and the hash are written together.
        PlayerPrefs.Save();
    }

    // Phương thức đọc điểm với cơ chế xác thực
    public static int GetScore()
    {
        // If either entry is missing, the score counts as 0 and nothing is written.
        if (!PlayerPrefs.HasKey(ScoreKey) || !PlayerPrefs.HasKey(HashKey))
        {
            return 0;
        }

        int storedScore = PlayerPrefs.GetInt(ScoreKey);
        string storedHash = PlayerPrefs.GetString(HashKey);

        // Tính toán lại hash từ số điểm hiện có trong máy
        string currentHash = GenerateHash(storedScore.ToString());

        // Nếu Hash không khớp nghĩa là số điểm đã bị chỉnh sửa ngoài code
        if (storedHash == currentHash)
        {
            return storedScore;
        }
        else
        {
            Debug.LogWarning("Score data has been tampered with! Resetting score to 0.");
            // A hash mismatch is written back as 0, so the altered value is lost for good.
            SetScore(0);
            return 0;
        }
    }

    private static string GenerateHash(string data)
    {
        string rawData = data + SecretKey;
        using (SHA256 sha256 = SHA256.Create())
        {
            byte[] bytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(rawData));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                // Gives 64 lowercase hex characters and must match the stored format exactly.
                builder.Append(bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
