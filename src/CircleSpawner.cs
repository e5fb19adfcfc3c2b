/*
 * Places pointCount copies of pointPrefab evenly around a circle of the given radius and center
 * once on Start, parenting each to this object; Circle ends up referencing the last point spawned.
 */
using UnityEngine;
using TepaOSC;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class CircleSpawner : MonoBehaviour
{
    public GameObject pointPrefab;
    public int pointCount = 10;
    public float radius = 8.0f;
    public Vector2 center = Vector2.zero;
    public GameObject Circle;

    void Start()
    {
        SpawnPointsOnCircle();
    }

    void SpawnPointsOnCircle()
    {
        for (int i = 0; i < pointCount; i++)
        {
            // Angles step by 360 / pointCount degrees and are converted to radians for Mathf.Cos
            // and Sin; with 10 points, i = 2 gives 72 degrees.
            float angle = i * (360f / pointCount) * Mathf.Deg2Rad;

            // 삼각함수로 원 위 좌표 계산
            float x = center.x + radius * Mathf.Cos(angle);
            float y = center.y + radius * Mathf.Sin(angle);

            Vector2 spawnPos = new Vector2(x, y);

            Circle = Instantiate(pointPrefab, spawnPos, Quaternion.identity, this.transform);
        }
    }
}
