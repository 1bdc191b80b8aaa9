/*
 * Shows a trimmed average of gold earned per second. OnGoldEarned adds gold into a bucket that the
 * Start coroutine closes once a second, keeping the last 60 buckets. Once 60 are held, the 5
 * largest are dropped before averaging. The label stays disabled until the arena index exceeds 30.
 * The highest average seen is exposed statically through the instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIGoldAverage : MonoBehaviour
{
    public Text                   textGoldAverage;
    double                        averageGold;
    double                        highestAverageGold;
    double                        accumulatedGold;
    Queue<double>                 earnedGoldQueue        = new Queue<double>();
    double[]                      lower55                 = new double[55];
    List<double>                  sortedGoldQueue         = new List<double>();

    const int                     QUEUE_SIZE              = 60;
    const int                     NUM_EXCLUDE             = 5;

    static UIGoldAverage          instance;

    void Awake()
    {
        instance = this;
    }

    IEnumerator Start()
    {
        GoldBank.onGoldEarned.AddListener(OnGoldEarned);
        textGoldAverage.enabled = false;
        Arena.onNextArena.AddListener(OnNextArena);
        RefreshVisible();
        while(true)
        {
            yield return new WaitForSeconds(1);

            // A second with no earnings enqueues 0, so idle time lowers the average.
            earnedGoldQueue.Enqueue(accumulatedGold);
            accumulatedGold = 0;

            if(earnedGoldQueue.Count > QUEUE_SIZE)
            {
                earnedGoldQueue.Dequeue();
            }

            averageGold = 0;

            if(earnedGoldQueue.Count >= QUEUE_SIZE)
            {
                sortedGoldQueue.Clear();
                sortedGoldQueue.AddRange(earnedGoldQueue);

                sortedGoldQueue.Sort();
                
                // Example: with 60 sorted samples the loop sums indices 0 to 54 and divides by 55,
                // leaving out the 5 highest.
                for(int i = 0; i < sortedGoldQueue.Count - NUM_EXCLUDE; ++i)
                {
                    averageGold += sortedGoldQueue[i];
                }
                averageGold /= (sortedGoldQueue.Count - NUM_EXCLUDE);
            }
            else
            {
                foreach(double gold in earnedGoldQueue)
                {
                    averageGold += gold;
                }
                // Count is at least 1 here because a bucket was just enqueued, so the division is
                // never by zero.
                averageGold /= earnedGoldQueue.Count;
            }

            // The record also takes averages from before the queue fills, when fewer seconds are
            // averaged.
            highestAverageGold  = Math.Max(averageGold, highestAverageGold);

            textGoldAverage.text = string.Format("{0} / sec", ClickerUtils.FormatValue(averageGold));
        }
    }

    void OnDisable()
    {
        Arena.onNextArena.RemoveListener(OnNextArena);
    }

    void OnGoldEarned(double newGold)
    {
        accumulatedGold += newGold;
    }

    void OnNextArena()
    {
        RefreshVisible();
    }

    void RefreshVisible()
    {
        if(Arena.GetCurArenaIndex() > 30)
        {
            textGoldAverage.enabled = true;
            Arena.onNextArena.RemoveListener(OnNextArena);
        }
    }

    public static double GetHighestAverageGoldPerSec()
    {
        return instance.highestAverageGold;
    }

    public void SetHighestAverageGoldPerSec(double value)
    {
        highestAverageGold  = value;
    }
}
