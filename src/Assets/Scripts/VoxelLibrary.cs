/*
 * Builds a random block model of red, white and yellow blocks. It draws the counts and reports
 * them through the array, and reports the HP per weighted block through the ref argument. It then
 * lays the blocks out in a 6 by 6 footprint: along x, then z, then layer by layer upward. Spare
 * places fill out the top layer.
 */
using UnityEngine;

public static class VoxelLibrary
{
    // The voxel shapes are art that is not part of the scripts: every model is a plain grid of this footprint.
    const int WIDTH = 6;
    const int DEPTH = 6;

    public class VoxelModel
    {
        public Vector3 size;
        public Vector3[][] blocks; // red, white, yellow places, then spare places
    }

    public static VoxelModel GetVoxelModelForHP(double minHP, int[] enemiesRequired, ref double normalizedHP, int blockMin, int blockMax, int arenaIndex)
    {
        int total = Random.Range(blockMin, blockMax + 1);
        int yellow = Random.Range(1, total / 10 + 1);
        int white = Random.Range(1, total / 4 + 1);
        int red = total - white - yellow;

        enemiesRequired[0] = red;
        enemiesRequired[1] = white;
        enemiesRequired[2] = yellow;
        // Whites weigh 10 and yellows 100 against each red: 50 red, 5 white and 2 yellow with
        // minHP 300 give 300 / 300 = 1.
        normalizedHP = minHP / (red + white * 10d + yellow * 100d);

        int layer = WIDTH * DEPTH;
        int height = (total + layer - 1) / layer;
        int[] counts = new int[] { red, white, yellow, height * layer - total };

        VoxelModel model = new VoxelModel();
        model.size = new Vector3(WIDTH, height, DEPTH);
        model.blocks = new Vector3[4][];

        int cell = 0;
        for (int i = 0; i < 4; i++)
        {
            model.blocks[i] = new Vector3[counts[i]];
            for (int j = 0; j < counts[i]; j++, cell++)
            {
                model.blocks[i][j] = new Vector3(cell % WIDTH, cell / layer, (cell / WIDTH) % DEPTH);
            }
        }

        return model;
    }
}
