// Stand-in for Energy Bar Toolkit: EnergyBar holds min/max/current values; EnergyBarSpawnerUGUI makes its bar instance on Awake and removes it with its owner.
using UnityEngine;

namespace EnergyBarToolkit
{
    public class EnergyBar : MonoBehaviour
    {
        public int valueMin = 0;
        public int valueMax = 100;
        public int valueCurrent = 100;
        public void SetValueMax(int value) { valueMax = value; Clamp(); }
        public void SetValueCurrent(int value) { valueCurrent = value; Clamp(); }

        void Clamp()
        {
            if (valueCurrent > valueMax) valueCurrent = valueMax;
            if (valueCurrent < valueMin) valueCurrent = valueMin;
        }
    }

    public class EnergyBarSpawnerUGUI : MonoBehaviour
    {
        public EnergyBar barPrefab;
        public EnergyBar instance;

        void Awake()
        {
            if (instance != null) return;
            instance = barPrefab != null ? Instantiate(barPrefab) : new GameObject(name + " EnergyBar").AddComponent<EnergyBar>();
        }

        void OnDestroy()
        {
            if (instance != null) Destroy(instance.gameObject);
        }
    }
}
