using System.Collections.Generic;

/// <summary>
/// Picks one option at random, each with a chance proportional to its weight.
/// </summary>
public class RandomSelector<T>
{
    private readonly List<T> options = new List<T>();
    private readonly List<int> weights = new List<int>();

    public void AddOption(T option, int weight = 1)
    {
        options.Add(option);
        weights.Add(weight);
    }

    public void SetOptionWeight(T option, int weight)
    {
        int i = options.IndexOf(option);
        if (i >= 0)
            weights[i] = weight;
    }

    /// <summary>
    /// default(T) when no option has a positive weight.
    /// </summary>
    public T RandomSelect()
    {
        int total = 0;
        foreach (int w in weights)
            total += w;
        if (total <= 0)
            return default(T);
        int pick = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < options.Count; i++)
        {
            pick -= weights[i];
            if (pick < 0)
                return options[i];
        }
        return default(T);
    }
}
