/*
 * Waits three seconds after the scene starts, then replaces it with the scene at build index 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CyvoNor.Management
{
    public class Loader : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            StartCoroutine(DoLoad());
        }

        // Do loading
        private IEnumerator DoLoad()
        {
            yield return new WaitForSeconds(3.0f);
            // Single mode unloads all currently open scenes, this loader's included.
            SceneManager.LoadScene(1, LoadSceneMode.Single);
        }
    }
}
