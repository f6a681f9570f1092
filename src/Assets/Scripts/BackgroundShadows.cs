/*
 * Moves pooled plane-shadow objects across the screen each frame along the board's angled
 * direction. Start rotates a leftward vector by Reg.GAME_BOARD_ANGLE once and takes a speed factor
 * from the screen size. Update then moves every active child of the pool. SpawnPlaneShadow places
 * a free pool object at a random start point with a random scale, and that scale also sets the
 * object's speed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TankMerger
{
    public class BackgroundShadows : MonoBehaviour
    {
        public float planesShadowsMovementSpeed = 100f;

        public Transform[] planesShadowsStartPositions;
        public ObjectPool planesShadowsPool;

        private Vector2 movementVector;

        private float movementSpeedFactor = 1f;

        /// <summary>
        /// Start points used in the current round; cleared once every point has been used.
        /// </summary>
        private List<Transform> usedPlaneShadowsPositions = new List<Transform>();

        private static BackgroundShadows instance;
        public bool debugSpawnPlaneShadow;

        public static BackgroundShadows GetInstance()
        {
            return instance;
        }

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            var inputVector = new Vector2(-1f, 0.0f);
            var angleInRadians = Reg.GAME_BOARD_ANGLE * Mathf.Deg2Rad;

            // 2D rotation formula. Because the input y is 0, this gives (-cos a, -sin a); for
            // example, an angle of 0 points straight left.
            movementVector.x = inputVector.x * Mathf.Cos (angleInRadians) - (inputVector.y * Mathf.Sin (angleInRadians));
            movementVector.y = inputVector.x * Mathf.Sin (angleInRadians) + (inputVector.y * Mathf.Cos (angleInRadians));

            movementSpeedFactor = Utils.GetScreenSizeDelta().x;
        }

        void Update()
        {
            List<Transform> children = new List<Transform>();
            children.AddRange(planesShadowsPool.gameObject.GetComponentsInChildren<Transform>());
            // GetComponentsInChildren includes the pool's own transform, which must stay where it
            // is.
            children.Remove(planesShadowsPool.transform);
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].gameObject.activeSelf)
                {
                    Vector2 pos = (Vector2)children[i].position;
                    // Speed scales with the shadow's x scale, so a shadow at scale 0.5 moves half
                    // as fast as one at 1.0.
                    float t = planesShadowsMovementSpeed * children[i].localScale.x * Time.deltaTime;
                    pos += this.movementVector * this.movementSpeedFactor * t;
                    children[i].position = pos;
                }
            }

            if (debugSpawnPlaneShadow)
            {
                debugSpawnPlaneShadow = false;
                SpawnPlaneShadow();
            }
        }

        public void SpawnPlaneShadow()
        {
            GameObject planeShadow = planesShadowsPool.GetFreeObject();
            if (planeShadow == null)
            {
                return;
            }

            // Once every point has been used, the round starts over, so each point is used once
            // before any point repeats.
            if (usedPlaneShadowsPositions.Count == planesShadowsStartPositions.Length)
            {
                usedPlaneShadowsPositions.Clear();
            }

            Transform startPosition = null;
            do
            {
                startPosition = planesShadowsStartPositions[Random.Range(0, planesShadowsStartPositions.Length)];
            } while (usedPlaneShadowsPositions.IndexOf(startPosition) != -1);

            usedPlaneShadowsPositions.Add(startPosition);
            
            planeShadow.transform.position = startPosition.position;
            // Scale is random between 0.5 and 1.0, which also sets how fast Update moves the
            // shadow.
            planeShadow.transform.localScale = Vector3.one * (0.5f + Random.Range(0.0f, 0.5f));
        }
    }
}
