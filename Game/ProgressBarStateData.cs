using UnityEngine;

[System.Serializable]
public class ProgressBarStateData
{
    [System.Serializable]
    public enum ProgressBarState { PAUSED, TIME_UPDATE, VIKING_UPDATE, VEHICLE_UPDATE, COUNT };

    //-- Per-state pause data
    public ProgressBarState prevState = ProgressBarState.PAUSED;
    public ProgressBarState state = ProgressBarState.PAUSED;

    //-- General data
    public float weight = 1.0f;                  // Weight that our percentage has in the total percentage
    /// <summary>
    /// Starts at -1 so the constructor's SetPercentage(0) always assigns.
    /// </summary>
    float currentPercentage = -1.0f;

    //-- Time
    float targetTime;
    float targetPercentage;
    float currentTime;
    float startPercentage;

    //-- Viking update
    int currentVikingCount;
    int targetVikingCount;
    int startVikingCount;
    VikingSpawnPoint.VikingType[] targetVikingTypes;

    //-- Vehicle update
    int currentVehicleCount;
    int targetVehicleCount;
    int startVehicleCount;

    public ProgressBarStateData()
    {
        SetPercentage(0.0f);
    }

    public virtual float GetCurrentFinalPercentage()
    {
        return currentPercentage * weight;
    }

    public virtual void SetPercentage(float _percentage)
    {
        if (_percentage != currentPercentage)
        {
            currentPercentage = _percentage;
        }
    }

    public virtual void StartTime(float _targetTime, float _targetPercentage)
    {
        // Targets not above the current percentage are ignored, so the bar never moves backwards
        // through these Start calls.
        if (_targetPercentage > currentPercentage)
        {
            currentTime = 0.0f;
            startPercentage = currentPercentage;

            targetTime = _targetTime;
            targetPercentage = _targetPercentage;

            //-- If a level is complete we'll see the ProgressBar animate to 100% and then disappear, so StartTime must
            //   release the ProgressBar being paused by OnLevelComplete()
            state = ProgressBarState.TIME_UPDATE;
        }
    }

    public virtual void UpdateTime()
    {
        currentTime += Time.deltaTime;

        if (currentTime >= targetTime)
        {
            SetPercentage(targetPercentage);
        }
        else
        {
            // The factor runs from 1 down to 0, so the reversed Lerp goes from startPercentage to
            // targetPercentage; at half of a 2 s target, 0.2 to 0.6 reads 0.4.
            float lerpFactor = Mathf.Clamp01((targetTime - currentTime) / targetTime);
            SetPercentage(Mathf.Lerp(targetPercentage, startPercentage, lerpFactor));
        }
    }

    public virtual void StartVikingCount(int _targetVikingCount, float _targetPercentage)
    {
        StartVikingCount(_targetVikingCount, null, _targetPercentage);
    }

    public virtual void StartVikingCount(int _targetVikingCount, VikingSpawnPoint.VikingType[] _targetVikingTypes, float _targetPercentage)
    {
        if ( _targetPercentage > currentPercentage)
        {
            currentVikingCount = 0;
            targetVikingTypes = _targetVikingTypes;
            startVikingCount = VikingSpawnPoint.instance.GetSpawnCount(targetVikingTypes);
            startPercentage = currentPercentage;
            targetVikingCount = _targetVikingCount;
            targetPercentage = _targetPercentage;

            //-- If a level is complete we'll see the ProgressBar animate to 100% and then disappear, so StartVikingCount must
            //   release the ProgressBar being paused by OnLevelComplete()
            state = ProgressBarState.VIKING_UPDATE;
        }
    }

    public virtual void UpdateViking()
    {
        // Progress counts only spawns since StartVikingCount by subtracting the count captured
        // then; with target 10 and 5 new spawns, 0 to 0.5 reads 0.25.
        int actualVikingCount = VikingSpawnPoint.instance.GetSpawnCount(targetVikingTypes) - startVikingCount;
        // A target count of zero or below takes this branch, so the division below never sees a
        // zero count.
        if (actualVikingCount >= targetVikingCount)
        {
            SetPercentage(targetPercentage);
        }
        else
        {
            float lerpFactor = (float)actualVikingCount / targetVikingCount;
            SetPercentage(Mathf.Lerp(startPercentage, targetPercentage, lerpFactor));
        }
    }

    //-- Now, the displayed viking count (for the target progress bar) counts the amount of vikings that have stormed the castle; not the amount
    //   of activeMemberCount. NOTE that vehicles are stored as vikings
    public virtual void StartVehicleCount(int _targetVehicleCount, float _targetPercentage)
    {
        StartVehicleCount( _targetVehicleCount, null, _targetPercentage );
    }

    public virtual void StartVehicleCount(int _targetVehicleCount, VikingSpawnPoint.VehicleType[] _targetVehicleTypes, float _targetPercentage)
    {
        if ( _targetPercentage > currentPercentage)
        {
            currentVehicleCount = 0;
            // The vehicle types argument is not used; every vehicle spawn counts.
            startVehicleCount = VikingSpawnPoint.instance.GetVehicleSpawnCount();
            startPercentage = currentPercentage;
            targetVehicleCount = _targetVehicleCount;
            targetPercentage = _targetPercentage;

            //-- If a level is complete we'll see the ProgressBar animate to 100% and then disappear, so StartVikingCount must
            //   release the ProgressBar being paused by OnLevelComplete()
            state = ProgressBarState.VEHICLE_UPDATE;
        }
    }

    public virtual void UpdateVehicle()
    {
        int actualVehicleCount = VikingSpawnPoint.instance.GetVehicleSpawnCount() - startVehicleCount;
        if (actualVehicleCount >= targetVehicleCount)
        {
            SetPercentage(targetPercentage);
        }
        else
        {
            float lerpFactor = (float)actualVehicleCount / targetVehicleCount;
            SetPercentage(Mathf.Lerp(startPercentage, targetPercentage, lerpFactor));
        }
    }

    public virtual void Pause(bool b)
    {
        if (b)
        {
            if (state != ProgressBarState.PAUSED)
            {
                prevState = state;
            }
            state = ProgressBarState.PAUSED;
        }
        else
        {
            state = prevState;
        }
    }

    public virtual void Update()
    {
        ProgressBarState tmpState = state;
        switch (tmpState)
        {
            // A bar paused during a time update still advances toward its last time
            // target.
            case ProgressBarState.PAUSED:
                {
                    if (prevState == ProgressBarState.TIME_UPDATE)
                    {
                        UpdateTime();
                    }
                }
                break;

            case ProgressBarState.TIME_UPDATE:
                {
                    UpdateTime();
                }
                break;

            case ProgressBarState.VIKING_UPDATE:
                {
                    UpdateViking();
                }
                break;

            case ProgressBarState.VEHICLE_UPDATE:
                {
                    UpdateVehicle();
                }
                break;

            default:
                {
                }
                break;
        }
    }
}
