/*
 * Spawns shooting stars around the player while no cinematic camera is active. Each
 * delayShootingStar seconds one roll is made against shootingStarRate. A star appears 60 units
 * away at a random horizontal angle and 10 units above the player. It is aimed toward the player,
 * rolled sideways and pushed along its own up axis, and its posDest is set where ShootingStar will
 * stop it.
 */
using UnityEngine;

public class EventBackground : MonoBehaviour
{
    [SerializeField] GameObject prefabShootingStar;
    [SerializeField] float shootingStarRate = 0.6f;
    [SerializeField] float delayShootingStar = 1f;
    PlayerControler player;

    float dt = 0;

    // Start is called before the first frame update
    void Start()
    {
        player = FindObjectOfType<PlayerControler>();
    }

    // Update is called once per frame
    void Update()
    {
        // The timer advances only while isOnAction is false, so the delay is paused during
        // close-up and traveling shots.
        if (!FindObjectOfType<CameraKit>().isOnAction)
        {
            if (dt >= delayShootingStar)
            {
                // The integer draw is 0 to 100 inclusive; with rate 0.6 values 0 to 59 pass, 60
                // chances out of 101.
                if (Random.Range(0, 101) < 100 * shootingStarRate)
                {
                    Vector3 _posStar;

                    _posStar = Vector3.forward * 60;
                    _posStar = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * _posStar;
                    _posStar += player.transform.position;
                    _posStar.y += 10;

                    GameObject _shootingStar = Instantiate(prefabShootingStar, _posStar, Quaternion.identity);

                    Vector3 _targetDir = player.transform.position - _shootingStar.transform.position;
                    _shootingStar.transform.LookAt(_shootingStar.transform.position + _targetDir);

                    int _reverse = Random.Range(0, 2) == 1 ? 1 : -1;

                    // After facing the player the star is flipped half a turn, then tilted 70 to
                    // 100 degrees to one side chosen at random, so its up axis points across the
                    // sky.
                    _shootingStar.transform.Rotate(_shootingStar.transform.forward, 180);
                    _shootingStar.transform.Rotate(_shootingStar.transform.forward.normalized, Random.Range(70 * _reverse, 100 * _reverse));

                    _shootingStar.GetComponent<Rigidbody>().AddForce(_shootingStar.transform.up * 5000);

                    _shootingStar.GetComponent<ShootingStar>().posDest = _shootingStar.transform.position;
                    // posDest is 50 to 59 units along the same up axis the force pushes, so the
                    // star halts partway along its flight.
                    _shootingStar.GetComponent<ShootingStar>().posDest += _shootingStar.transform.up * Random.Range(50, 60);
                }

                // Reset after every roll, spawn or not, so at most one star can appear per delay.
                dt = 0;
            }
            else
            {
                dt += Time.deltaTime;
            }
        }
    }
}
